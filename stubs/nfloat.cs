// Stand-in for Xamarin.iOS System.nfloat: the native-size floating point number UIKit measures with.
using System.Globalization;

#pragma warning disable CS8981
namespace System;

public readonly struct nfloat : IComparable<nfloat>, IEquatable<nfloat>, IFormattable
{
    readonly double _v;

    public nfloat(double v)
    {
        _v = v;
    }

    public static implicit operator nfloat(int v) => new nfloat(v);
    public static implicit operator nfloat(long v) => new nfloat(v);
    public static implicit operator nfloat(float v) => new nfloat(v);
    public static explicit operator nfloat(double v) => new nfloat(v);
    public static implicit operator double(nfloat v) => v._v;
    public static explicit operator float(nfloat v) => (float)v._v;
    public static explicit operator int(nfloat v) => (int)v._v;
    public static explicit operator long(nfloat v) => (long)v._v;

    public static nfloat operator +(nfloat v) => v;
    public static nfloat operator -(nfloat v) => new nfloat(-v._v);
    public static nfloat operator +(nfloat a, nfloat b) => new nfloat(a._v + b._v);
    public static nfloat operator -(nfloat a, nfloat b) => new nfloat(a._v - b._v);
    public static nfloat operator *(nfloat a, nfloat b) => new nfloat(a._v * b._v);
    public static nfloat operator /(nfloat a, nfloat b) => new nfloat(a._v / b._v);
    public static nfloat operator %(nfloat a, nfloat b) => new nfloat(a._v % b._v);
    public static bool operator ==(nfloat a, nfloat b) => a._v == b._v;
    public static bool operator !=(nfloat a, nfloat b) => a._v != b._v;
    public static bool operator <(nfloat a, nfloat b) => a._v < b._v;
    public static bool operator >(nfloat a, nfloat b) => a._v > b._v;
    public static bool operator <=(nfloat a, nfloat b) => a._v <= b._v;
    public static bool operator >=(nfloat a, nfloat b) => a._v >= b._v;

    public int CompareTo(nfloat other) => _v.CompareTo(other._v);
    public bool Equals(nfloat other) => _v.Equals(other._v);
    public override bool Equals(object obj) => obj is nfloat f && Equals(f);
    public override int GetHashCode() => _v.GetHashCode();
    public override string ToString() => _v.ToString(CultureInfo.CurrentCulture);
    public string ToString(string format, IFormatProvider provider) => _v.ToString(format, provider);
}
