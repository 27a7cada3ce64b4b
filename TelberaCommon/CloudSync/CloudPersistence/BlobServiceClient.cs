using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Telbera.CloudSync.Common.CloudPersistence
{
    /// <summary>
    /// Reads blobs of one container under the cloud's base address.
    /// </summary>
    public class BlobServiceClient
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        private readonly string _containerName;

        public BlobServiceClient(Uri serviceUri, string containerName = "documents")
        {
            if (serviceUri == null)
            {
                throw new ArgumentNullException(nameof(serviceUri));
            }

            var address = serviceUri.AbsoluteUri;
            Uri = address.EndsWith("/") ? serviceUri : new Uri(address + "/");
            _containerName = containerName;
        }

        /// <summary>
        /// The service base address; it ends with '/'.
        /// </summary>
        public Uri Uri { get; }

        public Uri NewUri(string blobName)
        {
            return new Uri(Uri.AbsoluteUri + _containerName + "/" + blobName);
        }

        /// <summary>
        /// The blob's text; a non-success status throws HttpRequestException.
        /// </summary>
        public async Task<string> GetBlobDataAsync(Uri blobUri)
        {
            using (var response = await _httpClient.GetAsync(blobUri).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
