/*
 * Renders ExtendedMarkdownView through the WKWebView renderer. Whenever the element changes, it
 * detaches OnElementPropertyChanged from the old element and attaches it to the new one, so the
 * handler only hears the element this renderer currently serves.
 */
using System.ComponentModel;
using Telbera.MobileAction.Controls;
using Telbera.MobileAction.iOS.Renderers;
using WebKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

[assembly: ExportRenderer(typeof(ExtendedMarkdownView), typeof(ExtendedMarkdownViewRenderer))]
namespace Telbera.MobileAction.iOS.Renderers
{
    /// <summary>
    /// Web-view renderer for ExtendedMarkdownView elements.
    /// </summary>
    public class ExtendedMarkdownViewRenderer : WkWebViewRenderer
    {
        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
            // Unsubscribing here stops a reused renderer from still getting the old element's
            // property changes.
            if (e.OldElement is ExtendedMarkdownView oldElement)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            // A renderer detached from its element has nothing to subscribe to.
            if (Element is null)
            {
                return;
            }

            // Subscribes to the current element once per element change.
            Element.PropertyChanged += OnElementPropertyChanged;
        }

        protected void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches the changed property by the bindable property's name string.
            if (e.PropertyName == ExtendedMarkdownView.MarkdownTextProperty.PropertyName)
            {
                return;
            }
        }
    }
}
