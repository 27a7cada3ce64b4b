using System;
using Xamarin.Forms;

namespace Telbera.Common.Controls
{
    /// <summary>
    /// An image that raises ButtonClicked when tapped.
    /// </summary>
    public class ImageButton : Image
    {
        public ImageButton()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => ButtonClicked?.Invoke();
            GestureRecognizers.Add(tap);
        }

        public event Action ButtonClicked;
    }
}
