namespace Telbera.CloudSync.Common.FileCloudPersistence
{
    /// <summary>
    /// What a blob key holds once decrypted.
    /// </summary>
    public class FileMetadata
    {
        public string FileFullName { get; set; }
    }
}
