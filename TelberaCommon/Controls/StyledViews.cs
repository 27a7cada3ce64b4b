using Xamarin.Forms;

namespace Telbera.Common.Controls
{
    // Views that exist so that each gets its own platform renderer; they add no members.

    public class ThemeButton : Button
    {
    }

    public class EntryControl : Entry
    {
    }

    public class ExtendedEditor : Editor
    {
    }

    public class ExtendedSearchBar : SearchBar
    {
    }

    public class LogoLabel : Label
    {
    }

    public class AutoWidthLabel : Label
    {
    }

    public class TimePicker24Hour : TimePicker
    {
    }

    public class ExtendedContentView : ContentView
    {
    }
}
