using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Telbera.MobileAction.DependencyService;

namespace Telbera.MobileAction.LocalData.FileSystem
{
    /// <summary>
    /// Reads the record of the files downloaded for one document.
    /// </summary>
    public class AzureFileOrganiser
    {
        private readonly string _documentNumber;
        private readonly string _queuesPath;

        public AzureFileOrganiser(string documentNumber)
            : this(documentNumber, Xamarin.Forms.DependencyService.Get<IPathManager>().BlobDocumentQueuesPath)
        {
        }

        internal AzureFileOrganiser(string documentNumber, string queuesPath)
        {
            _documentNumber = documentNumber;
            _queuesPath = queuesPath;
        }

        internal string RecordPath => Path.Combine(_queuesPath, _documentNumber + ".json");

        /// <summary>
        /// The record as stored now; an empty one when the document has no record yet.
        /// </summary>
        public AzureFileJson OpenAzureFileJson
        {
            get
            {
                var record = File.Exists(RecordPath)
                    ? JsonConvert.DeserializeObject<AzureFileJson>(File.ReadAllText(RecordPath))
                    : null;
                record = record ?? new AzureFileJson { DocumentNumber = _documentNumber };
                record.TrackedDocuments = record.TrackedDocuments ?? new List<TrackedDocument>();
                return record;
            }
        }
    }
}
