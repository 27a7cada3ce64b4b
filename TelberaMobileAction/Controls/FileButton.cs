namespace Telbera.MobileAction.Controls
{
    /// <summary>
    /// An image button that opens the file picker (through its iOS renderer).
    /// </summary>
    public class FileButton : Telbera.Common.Controls.ImageButton
    {
    }
}
