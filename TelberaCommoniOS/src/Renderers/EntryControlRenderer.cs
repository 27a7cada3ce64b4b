/*
 * Renders EntryControl with the native text field's tint, and so its cursor colour, set to the
 * element's text colour once per element change.
 */
using System.Linq.Expressions;
using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(EntryControl), typeof(EntryControlRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    public class EntryControlRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            Control.TintColor = Element.TextColor.ToUIColor();
        }
    }
}
