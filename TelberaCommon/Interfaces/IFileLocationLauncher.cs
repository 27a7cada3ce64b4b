namespace Telbera.Common.Interfaces
{
    /// <summary>
    /// Opens the platform picker for a file or for a folder.
    /// </summary>
    public interface IFileLocationLauncher
    {
        void PickFile();

        void PickFolder();
    }
}
