/*
 * Renders the Forms CheckBox as a CheckBoxView and keeps the two in step. OnElementChanged builds
 * the native view once and then copies text, colour, font and checked state;
 * OnElementPropertyChanged repeats the matching update for each later change. A tap runs both
 * CheckBoxView's own toggle of Selected and OnCheckBoxTouchUpInside, which flips IsChecked on the
 * element; that property change then runs UpdateIsChecked, so Selected ends up equal to IsChecked.
 */
using System;
using Telbera.Common.Controls;
using Telbera.Common.iOS.Controls;
using Telbera.Common.iOS.Renderers;
using UIKit;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using CheckBox = Telbera.Common.Controls.CheckBox;

[assembly: ResolutionGroupName ("Telbera")]
[assembly: ExportRenderer (typeof (CheckBox), typeof (CheckBoxRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    public class CheckBoxRenderer : ViewRenderer<CheckBox, CheckBoxView>
    {       
        public CheckBoxRenderer() : base()
        {

        }

        public override void Draw(CoreGraphics.CGRect rect)
        {
            base.Draw(rect);

            if (Element == null)
                return;

            // The background is reapplied on every draw, so a changed BackgroundColor shows after
            // the next redraw.
            UpdateBackgroundColor (Element);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected override void OnElementChanged (ElementChangedEventArgs<CheckBox> e)
        {
            base.OnElementChanged (e);

            if (Control == null)
            {
                var checkBoxView  = new CheckBoxView
                {
                    Title = e.NewElement.Text,
                };
                
                // The first title colour comes from TextColor; ResizeText below sets it again.
                checkBoxView.SetTitleColor(e.NewElement.TextColor.ToUIColor(), UIControlState.Normal);

                checkBoxView.TouchUpInside += OnCheckBoxTouchUpInside;

                SetNativeControl (checkBoxView);
                UpdateBackgroundColor (e.NewElement);
            }

            // Runs for every element change, including the first, so text, colour, font and
            // checked state match the element at once.
            ResizeText ();
            UpdateIsChecked (Element);
        }

        protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged (sender, e);

            // Any font or text property change reruns all three text updates.
            if (e.PropertyName.Equals(Label.FontAttributesProperty.PropertyName) ||
                e.PropertyName.Equals (Label.FontFamilyProperty.PropertyName) ||
                e.PropertyName.Equals (Label.FontSizeProperty.PropertyName) ||
                e.PropertyName.Equals (Label.TextColorProperty.PropertyName) ||
                e.PropertyName.Equals (Label.TextProperty.PropertyName))
                ResizeText ();
            else if (e.PropertyName.Equals (CheckBox.IsCheckedProperty.PropertyName))
                UpdateIsChecked (Element);
        }

        private void ResizeText ()
        {
            UpdateTextColor (Element);
            UpdateFont (Element);
            UpdateText (Element);
        }

        private void UpdateBackgroundColor(VisualElement checkBox)
        {
            // Color.Default means no colour was chosen; the control then gets white.
            if (checkBox.BackgroundColor != Color.Default)
            {
                Control.BackgroundColor = checkBox.BackgroundColor.ToUIColor ();
            } else {
                Control.BackgroundColor = Color.White.ToUIColor ();
            }
        }

        private void UpdateText (Xamarin.Forms.Label checkBox)
        {
            Control.SetTitle (Element.Text, UIControlState.Normal);
            Control.SetNeedsDisplay ();
        }

        private void UpdateTextColor (Xamarin.Forms.Label checkBox)
        {
            Control.SetTitleColor (checkBox.TextColor.ToUIColor (), UIControlState.Normal);
            Control.SetNeedsDisplay ();
        }

        private void UpdateFont (Xamarin.Forms.Label checkBox)
        {
            // Only FontSize is read and the font is always the italic system font, so family and
            // attribute changes rerun this with no visible effect.
            Control.TitleLabel.Font = UIFont.ItalicSystemFontOfSize((nfloat)Element.FontSize);
        }

        private void UpdateIsChecked(CheckBox checkBox)
        {
            // Selected decides which of CheckBoxView's two images is shown.
            Control.Selected = checkBox.IsChecked;
        }

        private void OnCheckBoxTouchUpInside(object sender, EventArgs args)
        {
            // After the flip, the title colour follows SelectColor when checked and UnselectColor
            // when not; a later ResizeText sets it back to TextColor.
            Element.IsChecked = !Element.IsChecked;
            if (Element.IsChecked == true)
            {
                Control.SetTitleColor(Element.SelectColor.ToUIColor(), UIControlState.Normal);
            }
            else
            {
                Control.SetTitleColor(Element.UnselectColor.ToUIColor(), UIControlState.Normal);
            }
        }
    }
}
