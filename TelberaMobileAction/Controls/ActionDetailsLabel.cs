/*
 * Builds a horizontal row of a centred label and a fixed "Details" button. The bindable Text is
 * copied into the label, and button taps are passed on as the parameterless ButtonClicked event.
 */
using System;
using Xamarin.Forms;

namespace Telbera.MobileAction.Controls
{
    /// <summary>
    /// A text with a details button beside it; tapping the button raises ButtonClicked.
    /// </summary>
    public class ActionDetailsLabel : ContentView
    {
        /// <summary>
        /// The change callback is what puts Text into the private label; without it, a binding
        /// would update the property but nothing on screen.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ActionDetailsLabel), null, propertyChanged: OnTextChanged);

        private readonly Label _label;

        public event Action ButtonClicked;

        public ActionDetailsLabel()
        {
            _label = new Label { VerticalOptions = LayoutOptions.Center };
            var button = new Button { Text = "Details" };
            // With no subscribers, the null-conditional call makes a tap do nothing.
            button.Clicked += (sender, e) => ButtonClicked?.Invoke();
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _label, button }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ActionDetailsLabel)bindable)._label.Text = (string)newValue;
        }
    }
}
