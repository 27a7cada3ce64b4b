/*
 * Registers an iOS IDatabaseService with the Xamarin.Forms DependencyService; the class adds no
 * members of its own.
 */
using Telbera.MobileAction.DependencyService;
using Xamarin.Forms;
using IO = System.IO;

[assembly: Dependency(typeof(Telbera.MobileAction.iOS.DependencyService.DatabaseService))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    public class DatabaseService : IDatabaseService
    {
    }
}
