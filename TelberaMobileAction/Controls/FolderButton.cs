namespace Telbera.MobileAction.Controls
{
    /// <summary>
    /// An image button that opens the folder picker (through its iOS renderer).
    /// </summary>
    public class FolderButton : Telbera.Common.Controls.ImageButton
    {
    }
}
