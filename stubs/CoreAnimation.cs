// Stand-in for Xamarin.iOS CoreAnimation: layers (the tree under each UIView) and gradient layers.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation;

public class CALayer : NSObject
{
	readonly List<CALayer> _sublayers = new();
	CALayer _superLayer;

	public CGRect Frame { get; set; }
	public nfloat BorderWidth { get; set; }
	public CALayer[] Sublayers => _sublayers.Count == 0 ? null : _sublayers.ToArray();
	public void AddSublayer(CALayer layer) => InsertSublayer(layer, _sublayers.Count);

	public void InsertSublayer(CALayer layer, int index)
	{
		layer.RemoveFromSuperLayer();
		_sublayers.Insert(Math.Min(index, _sublayers.Count), layer);
		layer._superLayer = this;
	}

	public void RemoveFromSuperLayer()
	{
		_superLayer?._sublayers.Remove(this);
		_superLayer = null;
	}

	// Layers are not laid out in the stand-in.
	public void SetNeedsLayout()
	{
	}
}

public class CAGradientLayer : CALayer
{
	public CGColor[] Colors { get; set; }
	public NSNumber[] Locations { get; set; }
}
