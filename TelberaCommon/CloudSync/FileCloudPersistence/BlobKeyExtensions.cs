using Newtonsoft.Json;
using Telbera.Common.Models;

namespace Telbera.CloudSync.Common.FileCloudPersistence
{
    public static class BlobKeyExtensions
    {
        /// <summary>
        /// Decrypts the blob key with the key text and reads the JSON it holds.
        /// </summary>
        public static FileMetadata GetFileMetadata(this string blobKey, string key)
        {
            return JsonConvert.DeserializeObject<FileMetadata>(blobKey.AESDecrypt(key));
        }
    }
}
