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

            if (Control == null)
                return;

            var element = (LongClickLabel)Element;
            // Recognizers are added on every element change, so a reused renderer can end up with
            // duplicate handlers on the same control.
            var longPressRecognizer = new UILongPressGestureRecognizer(() =>
            {
                element.OnLongPress();
            });

            var tapRecognizer = new UITapGestureRecognizer(() =>
            {
                element.OnTap();
            });

            // Both recognizers sit on one control; a long press fires OnLongPress, a plain tap
            // fires OnTap.
            Control.AddGestureRecognizer(longPressRecognizer);
            Control.AddGestureRecognizer(tapRecognizer);
        }
    }
}
