// Stand-in for Xamarin.iOS CoreAnimation: layers (the tree under each UIView) and gradient layers.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation;

public class CALayer : NSObject
{
    readonly List<CALayer> _sublayers = new();
    bool _needsLayout;

    public CGRect Frame { get; set; }
    public nfloat BorderWidth { get; set; }
    public CALayer SuperLayer { get; private set; }
    public CALayer[] Sublayers => _sublayers.Count == 0 ? null : _sublayers.ToArray();

    public void AddSublayer(CALayer layer) => InsertSublayer(layer, _sublayers.Count);

    public void InsertSublayer(CALayer layer, int index)
    {
        layer.RemoveFromSuperLayer();
        _sublayers.Insert(Math.Min(index, _sublayers.Count), layer);
        layer.SuperLayer = this;
    }

    public void RemoveFromSuperLayer()
    {
        SuperLayer?._sublayers.Remove(this);
        SuperLayer = null;
    }

    // The next run loop pass lays the layer out.
    public void SetNeedsLayout()
    {
        if (_needsLayout)
        {
            return;
        }

        _needsLayout = true;
        NSRunLoop.Main.Post(LayoutIfNeeded);
    }

    public bool NeedsLayout() => _needsLayout;

    public void LayoutIfNeeded()
    {
        if (_needsLayout)
        {
            _needsLayout = false;
            LayoutSublayers();
        }
    }

    public virtual void LayoutSublayers()
    {
    }
}

public class CAGradientLayer : CALayer
{
    public CGColor[] Colors { get; set; }
    public NSNumber[] Locations { get; set; }
    public CGPoint StartPoint { get; set; } = new CGPoint((nfloat)0.5, 0);
    public CGPoint EndPoint { get; set; } = new CGPoint((nfloat)0.5, 1);
}
