using Xamarin.Forms;

namespace Telbera.MobileAction.Controls
{
    /// <summary>
    /// A menu entry; its iOS renderer paints the FormsGradient colours behind it.
    /// </summary>
    public class MenuListItem : ContentView
    {
    }
}
