using System;
using Telbera.Cloud.Apps.Providers;
using FormsDependencyService = Xamarin.Forms.DependencyService;

namespace Telbera.Common.Interfaces
{
    /// <summary>
    /// One resolver over Xamarin.Forms' DependencyService.
    /// </summary>
    public class DependencyResolver
    {
        /// <summary>
        /// The registered implementation; when there is none, the factory's object is registered
        /// as the singleton and returned.
        /// </summary>
        public static T Resolve<T>(Func<T> factory) where T : class
        {
            var registered = Resolver.Resolve<T>();
            if (registered != null)
            {
                return registered;
            }

            var created = factory();
            if (created != null)
            {
                FormsDependencyService.RegisterSingleton(created);
            }

            return created;
        }

        public T Resolve<T>() where T : class
        {
            return Resolver.Resolve<T>();
        }

        /// <summary>
        /// The cloud account service.
        /// </summary>
        public ProvidersManager Resolve()
        {
            return ProvidersManager.Instance;
        }
    }
}
