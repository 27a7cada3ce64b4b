/*
 * Gives the ExtendedSearchBar's text field a background image built from the bar's background
 * colour each time TextColor changes.
 */
using System.ComponentModel;
using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using Foundation;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(ExtendedSearchBar), typeof(ExtendedSearchBarRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    public partial class ExtendedSearchBarRenderer : SearchBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null || e.NewElement == null)
                return;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "TextColor")
            {
                // The image is a square seven points shorter than the renderer: a 44-high frame
                // gives a 37 by 37 size.
                var barHeight = (int)(this.Frame.Height - 7);

                var size = new CoreGraphics.CGSize(barHeight, barHeight);
#pragma warning disable CA1416
                Control.SetSearchFieldBackgroundImage(this.imageWithColor(size, this.Control.BackgroundColor), UIControlState.Normal);
#pragma warning restore CA1416
            }
        }
    }
}
