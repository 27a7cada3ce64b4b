/*
 * Ties the Forms focus events of an ExtendedEditor to the first-responder state of the native text
 * view, so focusing the element shows the keyboard and unfocusing it hides the keyboard. The
 * handlers are attached in OnElementChanged to each new element.
 */
using Telbera.Common.Controls;
using Telbera.Common.iOS.Renderers;
using Foundation;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(ExtendedEditor), typeof(ExtendedEditorRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    public class ExtendedEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            var element = (ExtendedEditor)Element;

            element.Focused += (object sender, FocusEventArgs args) => {
                // Both checks skip the call when the native view already matches the element's
                // focus.
                if (element.IsFocused && !this.Control.IsFirstResponder)
                    this.Control.BecomeFirstResponder();
            };

            element.Unfocused += (object sender, FocusEventArgs args) => {
                if (!element.IsFocused && this.Control.IsFirstResponder)
                    this.Control.ResignFirstResponder();
            };
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null)
                return;
        }
    }
}
