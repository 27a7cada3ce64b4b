/*
 * Downloads the files listed in a document's blob JSON into a files folder and records each one in
 * the document's tracking JSON under the queues path, so each blob key is fetched at most once
 * across pulls. Files are handled one by one, and a failure stops only that file.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telbera.CloudSync.Common.CloudPersistence;
using Telbera.CloudSync.Common.FileCloudPersistence;
using Telbera.Common.Logger;

namespace Telbera.MobileAction.LocalData.FileSystem.FileFinder.Documents
{
    /// <summary>
    /// Downloads a document's files that are not yet tracked and records them.
    /// </summary>
    public class DocumentFinderService
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        private readonly string _filesLocation;
        private readonly string _queuesPath;

        public DocumentFinderService(string filesLocation, string queuesPath)
        {
            _filesLocation = filesLocation;
            _queuesPath = queuesPath;
        }

        /// <summary>
        /// blobJson: {"DocumentNumber":"D1","Files":[{"BlobKey":"...","Url":"..."}]}. A file that
        /// fails is logged and left untracked, so a later pull tries it again.
        /// </summary>
        public async Task PullAsync(string documentNumber, string blobJson, IProgress<AzureFileDownloadProgress> progress)
        {
            var organiser = new AzureFileOrganiser(documentNumber, _queuesPath);
            var record = organiser.OpenAzureFileJson;
            // Malformed JSON throws from here, before any file is handled; a missing Files array
            // means nothing is done.
            var files = JObject.Parse(blobJson)["Files"] as JArray ?? new JArray();

            foreach (var file in files)
            {
                var blobKey = (string)file["BlobKey"];
                // Tracked keys are skipped, so a key listed twice is downloaded once: the first
                // success adds it to the record that the second check reads.
                if (string.IsNullOrEmpty(blobKey) || record.TrackedDocuments.Exists(tracked => tracked.BlobKey == blobKey))
                {
                    continue;
                }

                try
                {
                    var fileFullName = blobKey.GetFileMetadata(CryptoEngine.Key).FileFullName;
                    var target = Path.Combine(_filesLocation, fileFullName);

                    var bytes = await _httpClient.GetByteArrayAsync((string)file["Url"]);
                    // Creates the target's folder, which matters when the derived file name
                    // contains subfolders.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    await File.WriteAllBytesAsync(target, bytes);
                    progress?.Report(new AzureFileDownloadProgress { FileName = fileFullName, Bytes = bytes.LongLength });

                    // A file is tracked only after its bytes are on disk, so a failed download
                    // stays untracked. The record file is rewritten after every file, so earlier
                    // successes survive a later crash.
                    record.TrackedDocuments.Add(new TrackedDocument { BlobKey = blobKey });
                    Directory.CreateDirectory(_queuesPath);
                    await File.WriteAllTextAsync(organiser.RecordPath, JsonConvert.SerializeObject(record, Formatting.Indented));
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                }
            }
        }
    }
}
