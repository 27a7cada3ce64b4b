namespace Telbera.CloudSync.Common.CloudPersistence
{
    /// <summary>
    /// One downloaded file: its name and size in bytes.
    /// </summary>
    public class AzureFileDownloadProgress
    {
        public string FileName { get; set; }

        public long Bytes { get; set; }
    }
}
