using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(LongClickLabel), typeof(LongClickLabelRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    /// <summary>
    /// Forwards native long-press and tap gestures to the LongClickLabel element.
    /// </summary>
    public class LongClickLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control == null || e.OldElement != null)
                return;

            // Recognizers are added with the first element only, and they call whichever element
            // the renderer has when the gesture happens. A label takes no touches until enabled.
            Control.UserInteractionEnabled = true;
            var longPressRecognizer = new UILongPressGestureRecognizer(() =>
            {
                ((LongClickLabel)Element)?.OnLongPress();
            });

            var tapRecognizer = new UITapGestureRecognizer(() =>
            {
                ((LongClickLabel)Element)?.OnTap();
            });

            // Both recognizers sit on one control; a long press fires OnLongPress, a plain tap
            // fires OnTap.
            Control.AddGestureRecognizer(longPressRecognizer);
            Control.AddGestureRecognizer(tapRecognizer);
        }
    }
}
