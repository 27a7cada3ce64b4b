/*
 * A UIButton that shows one image when not selected and another when selected, and flips Selected
 * on each tap, so it acts as a check box by itself. CheckBoxRenderer wraps it and also sets
 * Selected from the element's IsChecked.
 */
using System;
using System.Drawing;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Telbera.Common.iOS.Controls
{
	/// <summary>
	/// Registers the class with the Objective-C runtime under this name.
	/// </summary>
	[Register ("TelberaCheckBoxView")]
	public class CheckBoxView: UIButton
	{
		public new string Title
		{
			set
			{
				SetTitle (value, UIControlState.Normal);
			}
		}

		public CheckBoxView()
		{
            Initialize();
		}

		public CheckBoxView (CGRect bounds) : base (bounds)
		{
            Initialize();
		}
        
		void Initialize ()
		{
			Layer.BorderWidth = 1.2f;
			SetImage(new UIImage("Images/rect.png"), UIControlState.Normal);
			SetImage(new UIImage("Images/rect-03.png"), UIControlState.Selected);
            TouchUpInside += OnTouchUpInside;
        }

        void AdjustEdgeInsets()
		{
            // iOS 11 crashes because of wrong inset setup
            if (UIDevice.CurrentDevice.CheckSystemVersion(11, 0))
                return;

            float spacing = 10;
            var imageSize = ImageView.Image.Size;
            var titleSize = TitleLabel.Frame.Size;
            var totalHeight = imageSize.Height + titleSize.Height + spacing;

            // With a 20-high image, a 17-high title and 10 spacing, the total height is 47 and the
            // image moves up by 27.
            ImageEdgeInsets = new UIEdgeInsets(
                top: -(totalHeight - imageSize.Height),
                left: 0,
                bottom: 0,
                right: -titleSize.Width
            );

            TitleEdgeInsets = new UIEdgeInsets(
                top: -(spacing),
                left: -imageSize.Width,
                bottom: 0,
                right: -titleSize.Width
            );
		}

        void OnTouchUpInside (object sender, EventArgs args)
		{
			Selected = !Selected;
		}
	}
}
