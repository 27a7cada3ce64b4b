/*
 * Renders ThemeButton with a gradient layer behind the native button, keeps the layer's layout in
 * step with size changes on iOS 13 and later, and gives a button styled "Login" a black title.
 */
using Telbera.MobileAction.Controls;
using Telbera.MobileAction.iOS.Renderers;
using CoreAnimation;
using CoreGraphics;
using System.ComponentModel;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(ThemeButton), typeof(ThemeButtonRenderer))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class ThemeButtonRenderer : ButtonRenderer
    {
        readonly CAGradientLayer _gradient;
        bool _isGradientAdded;
        readonly CGRect rect;

        public ThemeButtonRenderer()
        {
            _gradient = new CAGradientLayer();
        }

        public override void Draw(CGRect rect)
        {

            base.Draw(rect);

            // The gradient is inserted only once, at index 0 so that it sits below the button's
            // other layers, and the flag stops later redraws from inserting it again.
            if (!_isGradientAdded)
            {
                Layer.InsertSublayer(_gradient, 0);
                _isGradientAdded = true;
            }

            //HANDLING THEMING DIMENSIONS ON UI

            //BUTTON
            if (Element is ThemeButton && Element.StyleId == "Login")
            {
                // Re-applied on every draw: a ThemeButton whose StyleId is "Login" gets a black
                // title in the normal state.
                Control.SetTitleColor(Xamarin.Forms.Color.Black.ToUIColor(), UIControlState.Normal);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            // SetupGradient runs only once a native control exists.
            if (Control is null)
            {
                return;
            }

            this.SetupGradient();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // On iOS 13 or later, a Height or Width change marks the gradient layer to be laid out
            // again.
            if (e.PropertyName == "Height" || e.PropertyName == "Width")
            {
                if (Forms_iOS.IsiOS13OrNewer) _gradient.SetNeedsLayout();
            }
        }
    }
}
