/*
 * Renders SelectableLabel as a read-only, non-scrolling UITextView whose text can be selected,
 * taking its text and color from the Forms element.
 */
using Telbera.MobileAction.Controls;
using Telbera.MobileAction.iOS.Renderers;
using Foundation;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(SelectableLabel), typeof(SelectableLabelRenderer))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class SelectableLabelRenderer : ViewRenderer<SelectableLabel, UITextView>
    {
        private UITextView uiTextView = null;
        protected override void OnElementChanged(ElementChangedEventArgs<SelectableLabel> e)
        {
            base.OnElementChanged(e);
            // Builds the native view only when none exists yet, reading the text and color from
            // the element at that moment.
            if (Control is null)
            {
                // Scrolling and editing are off, so the text appears as a static block; the
                // negative insets shift the text 5 points up and left and trim 5 points of
                // container padding on each side; data detectors are off, and any link text keeps
                // the label's color.
                uiTextView = new UITextView(CoreGraphics.CGRect.Empty)
                {
                    ScrollEnabled = false,
                    Text = Element.Text,
                    Editable = false,
                    TextColor = Element.TextColor.ToUIColor(),
                    ContentInset = new UIEdgeInsets(-5, -5, 0, 0),
                    TextContainerInset = new UIEdgeInsets(0, -5, 0, -5),
                    UserInteractionEnabled = true,
                    DataDetectorTypes = UIDataDetectorType.None,
                    LinkTextAttributes = new UIStringAttributes()
                    {
                        ForegroundColor = Element.TextColor.ToUIColor(),
                    },
                };
                uiTextView.TextAlignment = UITextAlignment.Center;
                this.SetNativeControl(uiTextView);
            }
        }
    }
}
