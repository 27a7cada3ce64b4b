/*
 * Contract for file work under a documents path: saving a stream, opening and deleting files,
 * creating and deleting folders, and picking an Attachment asynchronously.
 */
using System.IO;
using System.Threading.Tasks;
using Telbera.MobileAction.Models;

namespace Telbera.MobileAction.DependencyService
{
    public interface IFileService
    {
        string DocumentsPath { get; }

        void Save(string filePath, Stream stream);

        void Open(string filePath);

        void Delete(string filePath);

        void DeleteDirectory(string path);

        void CreateDirectory(string path);

        Task<Attachment> PickFile();
    }
}
