namespace Telbera.MobileAction.Controls
{
    /// <summary>
    /// The app's themed button, its own type so the app's renderer applies to it.
    /// </summary>
    public class ThemeButton : Telbera.Common.Controls.ThemeButton
    {
    }
}
