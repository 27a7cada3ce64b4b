/*
 * Renders ActionDetailsLabel on iOS and reacts to its ButtonClicked event by tracking an App
 * Center event and then opening a fixed web address in the browser.
 */
using Telbera.Common.Controls;
using Telbera.Common.Interfaces;
using Telbera.Common.iOS;
using Telbera.Common.Services;
using Telbera.MobileAction.Controls;
using UIKit;
using WebKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using static Xamarin.Forms.Platform.iOS.TableViewRenderer;

[assembly: ExportRenderer(typeof(ActionDetailsLabel), typeof(Telbera.MobileAction.iOS.Renderers.ActionDetailsLabelRenderer))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class ActionDetailsLabelRenderer : VisualElementRenderer<ActionDetailsLabel>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ActionDetailsLabel> e)
        {
            base.OnElementChanged(e);

            // Detaching from the old element means a replaced element no longer holds a handler
            // that points at this renderer, and clicks come only from the current element.
            if (e.OldElement is not null)
            {
                // unsubscribe
                e.OldElement.ButtonClicked -= OnButtonClick;
            }

            if (e.NewElement is not null)
            {
                // subscribe
                e.NewElement.ButtonClicked += OnButtonClick;
            }
        }
        private void OnButtonClick()
        {
            // The click is tracked before the browser opens, and IBrowserService is resolved again
            // on each click.
            AppCenterServices.GetTracker().Track("Link clicked");
            App.DependencyResolver.Resolve<IBrowserService>().OpenBrowser("http://www.telbera.com");
        }
    }
}
