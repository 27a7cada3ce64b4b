/*
 * Renders FolderButton on iOS with the same subscribe pattern as the file button renderer, but a
 * click asks IFileLocationLauncher to pick a folder instead of a file.
 */
using Telbera.Common.Controls;
using Telbera.Common.Interfaces;
using Telbera.Common.iOS;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using ImageButton = Telbera.Common.Controls.ImageButton;

[assembly: ExportRenderer(typeof(Telbera.MobileAction.Controls.FolderButton), typeof(Telbera.MobileAction.iOS.Renderers.FolderButtonRender))]
namespace Telbera.MobileAction.iOS.Renderers
{
    public class FolderButtonRender : VisualElementRenderer<ImageButton>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<ImageButton> e)
        {
            base.OnElementChanged(e);

            // The handler is detached from the replaced element before it is attached to the new
            // one, so a reused renderer reacts only to its current element.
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
            // The launcher is resolved on every click rather than held in a field.
            App.DependencyResolver.Resolve<IFileLocationLauncher>().PickFolder();
        }
    }
}
