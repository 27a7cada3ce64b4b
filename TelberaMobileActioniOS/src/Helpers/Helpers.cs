using System.IO;
using Foundation;

namespace Telbera.MobileAction.iOS.Helpers
{
    public static class Helpers
    {
        /// <summary>
        /// The file's contents, or null when there is no such file.
        /// </summary>
        public static NSData GetFile(string filePath)
        {
            return NSData.FromFile(filePath);
        }

        public static void FileWriteAllData(NSData data, string filePath)
        {
            File.WriteAllBytes(filePath, data.ToArray());
        }
    }
}
