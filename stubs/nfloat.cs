// Stand-in for Xamarin.iOS System.nfloat: the native-size floating point number UIKit measures with.
using System.Globalization;

#pragma warning disable CS8981
namespace System;

public readonly struct nfloat(double value)
{
	readonly double _v = value;

	public static implicit operator nfloat(int v) => new nfloat(v);
	public static implicit operator nfloat(float v) => new nfloat(v);
	public static explicit operator nfloat(double v) => new nfloat(v);
	public static implicit operator double(nfloat v) => v._v;
	/// <summary>
	/// Unlike the Xamarin.iOS nfloat, this type has no *, / or comparison operators.
	/// </summary>
	public static nfloat operator -(nfloat v) => new nfloat(-v._v);
	public static nfloat operator +(nfloat a, nfloat b) => new nfloat(a._v + b._v);
	public static nfloat operator -(nfloat a, nfloat b) => new nfloat(a._v - b._v);
	public override bool Equals(object obj) => obj is nfloat f && _v.Equals(f._v);
	public override int GetHashCode() => _v.GetHashCode();
	public override string ToString() => _v.ToString(CultureInfo.CurrentCulture);
}
