/*
 * Replaces the renderer for every Xamarin.Forms Picker. Once the native field exists, it tints the
 * buttons of its input toolbar blue.
 */
using Telbera.MobileAction.Controls;
using Telbera.MobileAction.iOS.Renderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(Picker), typeof(ExtendedPickerRenderer))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class ExtendedPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Without a native field there is no accessory view to restyle.
            if (Control == null)
            {
                return;
            }

            // Assumes the input toolbar has at least two items. The first two are recolored blue.
            var toolbar = Control.InputAccessoryView as UIToolbar;
            // An accessory view that is missing or not a UIToolbar gives null and is left
            // unchanged.
            if (toolbar is not null)
            {
                UIBarButtonItem[] items = toolbar.Items;
                items[0].TintColor = UIColor.Blue;
                items[1].TintColor = UIColor.Blue;
            }
        }
    }
}
