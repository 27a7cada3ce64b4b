namespace Telbera.MobileAction.Models
{
    public enum AttachmentType
    {
        File
    }

    /// <summary>
    /// A picked file: its kind, name and contents.
    /// </summary>
    public class Attachment
    {
        public AttachmentType AttachmentType { get; set; }

        public string Name { get; set; }

        public byte[] DataArray { get; set; }
    }
}
