using FormsDependencyService = Xamarin.Forms.DependencyService;

namespace Telbera.Common.Interfaces
{
    public static class Resolver
    {
        /// <summary>
        /// The implementation registered with Xamarin.Forms' DependencyService, or null.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            return FormsDependencyService.Get<T>();
        }
    }
}
