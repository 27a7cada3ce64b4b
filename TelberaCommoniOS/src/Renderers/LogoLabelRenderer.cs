/*
 * Registers LogoLabel with a LabelRenderer subclass that adds nothing after base setup, so the
 * label renders as a plain Forms label.
 */
using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(LogoLabel), typeof(LogoLabelRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    public class LogoLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;
        }
    }
}
