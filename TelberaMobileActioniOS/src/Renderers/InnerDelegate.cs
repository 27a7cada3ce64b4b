/*
 * Split-view delegate that keeps the master behavior passed at construction and records the bar
 * button item UIKit supplies when it hides a view controller.
 */
using Telbera.MobileAction.iOS.Renderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using WebKit;
using Telbera.MobileAction.Controls;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Telbera.Common.Interfaces;
using Telbera.Common.iOS;
using Telbera.Common.Services;

namespace Telbera.MobileAction.iOS.Renderers
{
    class InnerDelegate : UISplitViewControllerDelegate
    {
        readonly MasterBehavior _masterPresentedDefaultState;
        UIBarButtonItem _presentButton;

        public InnerDelegate(MasterBehavior masterPresentedDefaultState)
        {
            _masterPresentedDefaultState = masterPresentedDefaultState;
        }
        public UIBarButtonItem PresentButton
        {
            set { _presentButton = value; }
        }
        /// <summary>
        /// UIKit calls this when the split view hides the given controller; the supplied button is
        /// stored through the write-only PresentButton property.
        /// </summary>
        public override void WillHideViewController(UISplitViewController svc, UIViewController aViewController, UIBarButtonItem barButtonItem,
            UIPopoverController pc)
        {
            PresentButton = barButtonItem;
        }
    }
}
