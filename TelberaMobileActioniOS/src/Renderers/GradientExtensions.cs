using Telbera.Common.Controls;
using CoreAnimation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.iOS;

namespace Telbera.MobileAction.iOS.Renderers
{
    public static class GradientExtensions
    {
        /// <summary>
        /// Puts the element's FormsGradient colours on a gradient layer behind the renderer's view,
        /// its frame following the element's size.
        /// </summary>
        public static void SetupGradient<TElement>(this VisualElementRenderer<TElement> renderer) where TElement : VisualElement
        {
            var element = renderer.Element;
            if (element is null || !FormsGradient.GetHasGradient(element))
            {
                return;
            }

            var gradient = new CAGradientLayer
            {
                Frame = renderer.Bounds,
                Colors = new[] { FormsGradient.GetStartColor(element).ToCGColor(), FormsGradient.GetEndColor(element).ToCGColor() },
            };
            renderer.Layer.InsertSublayer(gradient, 0);
            element.SizeChanged += (sender, e) => gradient.Frame = renderer.Bounds;
        }
    }
}
