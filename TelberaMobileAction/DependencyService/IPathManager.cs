namespace Telbera.MobileAction.DependencyService
{
    /// <summary>
    /// Local folders of the app: named data folders and the record folder of tracked documents.
    /// </summary>
    public interface IPathManager
    {
        const string DataFilesPath = "DataFiles";

        string GetPath(string name);

        string BlobDocumentQueuesPath { get; }
    }
}
