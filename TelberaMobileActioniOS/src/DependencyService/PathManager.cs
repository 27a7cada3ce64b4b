using System;
using System.IO;
using Telbera.MobileAction.DependencyService;
using Xamarin.Forms;

[assembly: Dependency(typeof(Telbera.MobileAction.iOS.DependencyService.PathManager))]
namespace Telbera.MobileAction.iOS.DependencyService
{
    /// <summary>
    /// Folders of the app's data under the application data folder; each is created on first use.
    /// </summary>
    public class PathManager : IPathManager
    {
        public string BlobDocumentQueuesPath => GetPath("BlobDocumentQueues");

        public string GetPath(string name)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
