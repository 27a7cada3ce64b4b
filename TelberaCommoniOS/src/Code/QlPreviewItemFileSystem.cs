/*
 * Describes one local file for QuickLook: a title and a path fixed at construction, with the path
 * turned into a file URL on every ItemUrl read. SendEmailNew in DeviceService builds one per
 * attachment and reads FilePath and ItemTitle back; only subclasses may change the path.
 */
using Foundation;
using QuickLook;

namespace Telbera.Common.iOS.Code
{
    public class QlPreviewItemFileSystem : QLPreviewItem
    {
        private readonly string _title;
        private string _fileLocation;

        public string FilePath
        {
            get
            {
                return _fileLocation;
            }
            protected set
            {
                _fileLocation = value;
            }
        }

        public QlPreviewItemFileSystem(string fileName, string filePath)
        {
            _title = fileName;
            _fileLocation = filePath;
        }

        public override string ItemTitle
        {
            get
            {
                return _title;
            }
        }

        public override NSUrl ItemUrl
        {
            get
            {
                return NSUrl.FromFilename(_fileLocation);
            }
        }
    }
}
