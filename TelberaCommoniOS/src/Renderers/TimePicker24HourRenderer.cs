/*
 * Shows TimePicker24Hour's wheel on white with a grey tint and an en_GB locale, which gives the
 * picker a 24-hour clock.
 */
using Telbera.Common.iOS.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;
using Telbera.Common.Controls;
using Foundation;
using UIKit;

[assembly: ExportRenderer(typeof(TimePicker24Hour), typeof(TimePicker24HourRenderer))]
namespace Telbera.Common.iOS.Renderers
{
    public class TimePicker24HourRenderer : TimePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
                return;

            var locale = new NSLocale("en_GB");
            Control.InputView.BackgroundColor = UIColor.White;
            Control.InputView.TintColor = UIColor.FromRGB(120,122,124);

            // The cast expects the base renderer's input view to be a UIDatePicker; any other type
            // throws here.
            var picker = (UIDatePicker)Control.InputView;
            picker.Locale = locale;
            picker.BackgroundColor = UIColor.White;
        }
    }
}
