using System;
using Xamarin.Forms;

namespace Telbera.Common.Controls
{
    /// <summary>
    /// A label whose renderer reports long presses and taps through OnLongPress and OnTap.
    /// </summary>
    public class LongClickLabel : Label
    {
        public event EventHandler LongPressed;

        public event EventHandler Tapped;

        public void OnLongPress()
        {
            LongPressed?.Invoke(this, EventArgs.Empty);
        }

        public void OnTap()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }
}
