/*
 * Draws a solid-colour image of a requested size for the search bar renderer, opening, filling and
 * closing a UIKit image context within one call.
 */
using CoreGraphics;
using UIKit;

namespace Telbera.Common.iOS.Renderers
{
    public partial class ExtendedSearchBarRenderer
    {
        /// <summary>
        /// An image of the given size filled with the given colour.
        /// </summary>
        UIImage imageWithColor(CGSize size, UIColor color)
        {
            // Scale 0 uses the main screen's scale, and opaque false keeps transparent colours
            // transparent.
            UIGraphics.BeginImageContextWithOptions(size, false, 0);
            var context = UIGraphics.GetCurrentContext();
            // A null colour falls back to clear, giving a fully transparent image.
            context.SetFillColor((color ?? UIColor.Clear).CGColor);
            context.FillRect(new CGRect(0, 0, size.Width, size.Height));
            var image = UIGraphics.GetImageFromCurrentImageContext();
            UIGraphics.EndImageContext();
            return image;
        }
    }
}
