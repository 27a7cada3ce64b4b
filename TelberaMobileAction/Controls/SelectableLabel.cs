using Xamarin.Forms;

namespace Telbera.MobileAction.Controls
{
    /// <summary>
    /// A label whose text the user can select (rendered as a read-only text view on iOS).
    /// </summary>
    public class SelectableLabel : Label
    {
    }
}
