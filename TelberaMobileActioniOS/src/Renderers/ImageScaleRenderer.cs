/*
 * Replaces the default renderer for every Xamarin.Forms Image so the native image view scales with
 * aspect fit, showing the whole image without stretching.
 */
using Telbera.MobileAction.iOS.Renderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(Image), typeof(ImageScaleRenderer))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class ImageScaleRenderer : ImageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            if (Control is null)
                return;
            Control.ContentMode = UIViewContentMode.ScaleAspectFit;
        }
    }
}
