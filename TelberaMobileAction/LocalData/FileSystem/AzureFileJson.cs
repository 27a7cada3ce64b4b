using System.Collections.Generic;

namespace Telbera.MobileAction.LocalData.FileSystem
{
    /// <summary>
    /// The local record of a document's downloaded files ({queues path}/{document number}.json).
    /// </summary>
    public class AzureFileJson
    {
        public string DocumentNumber { get; set; }

        public List<TrackedDocument> TrackedDocuments { get; set; }
    }

    /// <summary>
    /// One downloaded file, named by its encrypted blob key.
    /// </summary>
    public class TrackedDocument
    {
        public string BlobKey { get; set; }
    }
}
