/*
 * A child view controller that raises WillAppear and WillDisappear just before calling the UIKit
 * base methods, so subscribers run first; with no subscribers, nothing is raised.
 */
using System;
using UIKit;

namespace Telbera.MobileAction.iOS.Renderers
{
    class EventedViewController : ChildViewController
    {
        public override void ViewWillAppear(bool animated)
        {
            WillAppear?.Invoke(this, EventArgs.Empty);
            base.ViewWillAppear(animated);
        }

        public override void ViewWillDisappear(bool animated)
        {
            WillDisappear?.Invoke(this, EventArgs.Empty);
            base.ViewWillDisappear(animated);
        }

        public event EventHandler WillAppear;
        public event EventHandler WillDisappear;
    }

}
