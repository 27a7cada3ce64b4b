/*
 * Declares three attached properties that any bindable object can carry: a gradient flag and its
 * start and end colours. The static Get and Set pairs follow the Xamarin.Forms naming that lets
 * XAML write them as FormsGradient.HasGradient and so on.
 */
using Xamarin.Forms;

namespace Telbera.Common.Controls
{
    /// <summary>
    /// Attached properties that ask a renderer to paint a two-colour gradient behind a view.
    /// </summary>
    public static class FormsGradient
    {
        /// <summary>
        /// Registered with the owner FormsGradient and the name HasGradient, which must match the
        /// Get and Set method names for XAML to find it. Defaults to false.
        /// </summary>
        public static readonly BindableProperty HasGradientProperty =
            BindableProperty.CreateAttached("HasGradient", typeof(bool), typeof(FormsGradient), false);

        /// <summary>
        /// Both colours default to Color.Default, the Forms value meaning that no colour has been
        /// chosen.
        /// </summary>
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.CreateAttached("StartColor", typeof(Color), typeof(FormsGradient), Color.Default);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.CreateAttached("EndColor", typeof(Color), typeof(FormsGradient), Color.Default);

        public static bool GetHasGradient(BindableObject view)
        {
            return (bool)view.GetValue(HasGradientProperty);
        }

        public static void SetHasGradient(BindableObject view, bool value)
        {
            view.SetValue(HasGradientProperty, value);
        }

        public static Color GetStartColor(BindableObject view)
        {
            return (Color)view.GetValue(StartColorProperty);
        }

        public static void SetStartColor(BindableObject view, Color value)
        {
            view.SetValue(StartColorProperty, value);
        }

        public static Color GetEndColor(BindableObject view)
        {
            return (Color)view.GetValue(EndColorProperty);
        }

        public static void SetEndColor(BindableObject view, Color value)
        {
            view.SetValue(EndColorProperty, value);
        }
    }
}
