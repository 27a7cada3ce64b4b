/*
 * Renders the FileButton image button on iOS and opens a file picker through the resolved
 * IFileLocationLauncher when the button's ButtonClicked event fires.
 */
using Telbera.Common.Controls;
using Telbera.Common.Interfaces;
using Telbera.Common.iOS;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using static Xamarin.Forms.Platform.iOS.TableViewRenderer;
using ImageButton = Telbera.Common.Controls.ImageButton;

[assembly: ExportRenderer(typeof(Telbera.MobileAction.Controls.FileButton), typeof(Telbera.MobileAction.iOS.Renderers.FileButtonRender))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class FileButtonRender : VisualElementRenderer<ImageButton>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ImageButton> e)
        {
            base.OnElementChanged(e);

            // Moves the click handler from the old element to the new one, so only the current
            // element opens the picker and a replaced element keeps no reference to this renderer.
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
            App.DependencyResolver.Resolve<IFileLocationLauncher>().PickFile();
        }
    }
}
