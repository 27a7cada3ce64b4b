namespace Telbera.MobileAction
{
    /// <summary>
    /// The AES key text for push "data", stored as Base64 of its UTF-8 bytes.
    /// </summary>
    public static class AppId
    {
        public const string Key = "VGVsYmVyYU1vYmlsZUFjdGlvblB1c2hLZXkyMDI0ISE=";
    }
}
