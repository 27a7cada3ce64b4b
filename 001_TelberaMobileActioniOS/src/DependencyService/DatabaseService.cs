using Telbera.Cloud.Apps.Database;
using Telbera.MobileAction.DependencyService;
using SQLite;
using Xamarin.Forms;
using IO = System.IO;

namespace Telbera.MobileAction.iOS.DependencyService
{
    /// <summary>
    /// The iOS implementation of IDatabaseService declares no members.
    /// </summary>
    public class DatabaseService : IDatabaseService
    {
    }
}
