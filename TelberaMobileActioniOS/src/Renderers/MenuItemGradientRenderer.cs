/*
 * Renders MenuListItem with a gradient layer that is created per renderer and set up through
 * SetupGradient whenever the element changes.
 */
using System.ComponentModel;
using Telbera.MobileAction.Controls;
using Telbera.MobileAction.iOS.Renderers;
using CoreAnimation;
using CoreGraphics;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(MenuListItem), typeof(MenuItemGradientRenderer))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class MenuItemGradientRenderer : VisualElementRenderer<MenuListItem>
    {
        /// <summary>
        /// One gradient layer per renderer, created in the constructor and reused for the
        /// renderer's lifetime.
        /// </summary>
        readonly CAGradientLayer _gradient;
        bool _isGradientAdded;
        public MenuItemGradientRenderer()
        {
            _gradient = new CAGradientLayer();
        }

        public override void Draw(CGRect rect)
        {
            base.Draw(rect);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MenuListItem> e)
        {
            base.OnElementChanged(e);

            //UI UPDATES FOR FIELDS TRIP PLANNER PAGE AND MENU
            this.SetupGradient();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            //UI UPDATES FOR FIELDS TRIP PLANNER PAGE AND MENU
            if (e.PropertyName == "Height" || e.PropertyName == "Width")
            {
                // Only size changes matter: on iOS 13 or later, a Height or Width change marks the
                // gradient layer to be laid out again, while other properties and older systems
                // leave it alone.
                if (Forms_iOS.IsiOS13OrNewer) _gradient.SetNeedsLayout();
            }
        }
    }
}
