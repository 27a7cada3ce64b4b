/*
 * Registers this IImageService for Xamarin.Forms DependencyService; it declares no members of its
 * own.
 */
using Telbera.Common.DependencyService;
using Telbera.Common.iOS.DependencyService;
using Foundation;
using UIKit;
using Xamarin.Forms;

[assembly: Dependency(typeof(ImageService))]
namespace Telbera.Common.iOS.DependencyService
{
    public class ImageService : IImageService
    {

    }
}
