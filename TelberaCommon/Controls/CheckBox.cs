/*
 * Declares a Label subclass whose checked flag and two colours are bindable properties, so XAML
 * and bindings can set them. The class itself only stores and returns them through GetValue and
 * SetValue.
 */
using Xamarin.Forms;

namespace Telbera.Common.Controls
{
    /// <summary>
    /// A label-based check box: its text colour follows SelectColor or UnselectColor.
    /// </summary>
    public class CheckBox : Label
    {
        /// <summary>
        /// Binds TwoWay by default, so a change made on the control is written back to a bound
        /// source without the binding asking for it. The flag starts false.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        /// <summary>
        /// The select colour is black unless set, and UnselectColor below defaults to gray.
        /// </summary>
        public static readonly BindableProperty SelectColorProperty =
            BindableProperty.Create(nameof(SelectColor), typeof(Color), typeof(CheckBox), Color.Black);

        public static readonly BindableProperty UnselectColorProperty =
            BindableProperty.Create(nameof(UnselectColor), typeof(Color), typeof(CheckBox), Color.Gray);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color SelectColor
        {
            get { return (Color)GetValue(SelectColorProperty); }
            set { SetValue(SelectColorProperty, value); }
        }

        public Color UnselectColor
        {
            get { return (Color)GetValue(UnselectColorProperty); }
            set { SetValue(UnselectColorProperty, value); }
        }
    }
}
