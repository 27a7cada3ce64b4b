/*
 * Draws an optional two-colour gradient behind a ThemeButton. The constructor makes one
 * CAGradientLayer, OnElementChanged gives it the start and end colours when FormsGradient marks
 * the element as having a gradient, and Draw fits it to the drawn rect and inserts it beneath the
 * button's other layers the first time. Size changes request a redraw so the gradient keeps the
 * button's bounds. Each method catches and discards any exception.
 */
using System;
using System.ComponentModel;
using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(ThemeButton), typeof(ThemeButtonRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    public class ThemeButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// One layer per renderer, reused for every draw; its colours change but the object stays
        /// the same.
        /// </summary>
        private readonly CAGradientLayer _gradient;
        bool _isGradientAdded;

        public ThemeButtonRenderer()
        {
            try
            {
                _gradient = new CAGradientLayer();
                _gradient.Colors = new CGColor[]
                {
                    Color.Default.ToCGColor(),
                };
                // Locations 0 and 1 put the first colour at the start edge and the last at the
                // end; with the default direction that is top to bottom.
                _gradient.Locations = new NSNumber[]
                {
                    NSNumber.FromFloat(0f),
                    NSNumber.FromFloat(1f),
                };
                _isGradientAdded = false;
            }
            catch (Exception)
            {
            }

        }

        public override void Draw(CGRect rect)
        {
            try
            {
                base.Draw(rect);

                if (Control == null || Element == null)
                    return;

                // The flag makes the layer insert only once; its frame follows each drawn rect.
                _gradient.Frame = rect;
                if (FormsGradient.GetHasGradient(Element) && !_isGradientAdded)
                {
                    // Index 0 places the gradient under the title and image layers.
                    Control.Layer.InsertSublayer(_gradient, 0);
                    _isGradientAdded = true;
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            try
            {
                base.OnElementChanged(e);

                if (Control == null)
                    return;

                if (FormsGradient.GetHasGradient(Element))
                {
                    var startColor = FormsGradient.GetStartColor(Element).ToCGColor();
                    var endColor = FormsGradient.GetEndColor(Element).ToCGColor();
                    var colors = new CGColor[] { startColor, endColor };
                    _gradient.Colors = colors;
                    // Redrawing runs Draw, which inserts the layer if it isn't there yet.
                    SetNeedsDisplay();
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                base.OnElementPropertyChanged(sender, e);

                if (Control == null || Element == null)
                    return;

                // A new size redraws the button, so the gradient is fitted to it.
                if (e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
                    SetNeedsDisplay();
            }
            catch (Exception)
            {
            }
        }
    }
}
