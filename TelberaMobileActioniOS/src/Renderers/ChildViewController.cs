/*
 * A view controller whose view is resized to its parent controller's bounds after every layout
 * pass; it must have been added as a child, since ParentViewController is dereferenced.
 */
using CoreGraphics;
using UIKit;
using WebKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using Telbera.MobileAction.iOS.Renderers;

namespace Telbera.MobileAction.iOS.Renderers
{
    class ChildViewController : UIViewController
    {
        public override void ViewDidLayoutSubviews()
        {
            base.ViewDidLayoutSubviews();
            View.Frame = ParentViewController.View.Bounds;
        }
    }

}
