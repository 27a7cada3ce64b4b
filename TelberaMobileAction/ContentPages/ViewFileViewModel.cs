namespace Telbera.MobileAction.ContentPages
{
    /// <summary>
    /// The file a ViewFileDocument shows.
    /// </summary>
    public class ViewFileViewModel
    {
        public string File { get; set; }
    }
}
