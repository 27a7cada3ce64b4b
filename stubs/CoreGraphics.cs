// Stand-in for Xamarin.iOS CoreGraphics: geometry structs, colours and a bitmap drawing context.
using System;

namespace CoreGraphics;

public record struct CGSize(nfloat Width, nfloat Height)
{
	public static readonly CGSize Empty;
}

public record struct CGRect(nfloat X, nfloat Y, nfloat Width, nfloat Height)
{
	public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height)
	{
	}

	public static readonly CGRect Empty;
	public CGSize Size => new CGSize(Width, Height);
}

public class CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
{
	public nfloat[] Components { get; } = { red, green, blue, alpha };
	public override bool Equals(object obj) => obj is CGColor c && Components.SequenceEqual(c.Components);
	public override int GetHashCode() => HashCode.Combine(Components[0], Components[1], Components[2], Components[3]);
}

// A bitmap context: the colour drawn at each point.
public class CGContext
{
	CGColor _fill = new CGColor(0, 0, 0, 1);

	internal CGContext(CGSize size)
	{
		Width = Math.Max(0, (int)Math.Ceiling((double)size.Width));
		Height = Math.Max(0, (int)Math.Ceiling((double)size.Height));
		Pixels = new CGColor[Width * Height];
	}

	internal int Width { get; }
	internal int Height { get; }
	internal CGColor[] Pixels { get; }
	public void SetFillColor(CGColor color) => _fill = color;

	public void FillRect(CGRect rect)
	{
		for (var y = Math.Max(0, (int)rect.Y); y < Math.Min(Height, (int)Math.Ceiling((double)(rect.Y + rect.Height))); y++)
		{
			for (var x = Math.Max(0, (int)rect.X); x < Math.Min(Width, (int)Math.Ceiling((double)(rect.X + rect.Width))); x++)
			{
				// Each covered pixel takes the fill colour outright, unlike Core Graphics, which
				// blends translucent colours over what is already there and anti-aliases partial
				// edges.
				Pixels[y * Width + x] = _fill;
			}
		}
	}
}
