using System;

namespace Telbera.Common.DependencyService
{
    /// <summary>
    /// Raises KeyboardChanged when the on-screen keyboard shows or hides.
    /// </summary>
    public interface IKeyboardHelper
    {
        event EventHandler<KeyboardHelperEventArgs> KeyboardChanged;
    }

    public class KeyboardHelperEventArgs : EventArgs
    {
        public KeyboardHelperEventArgs(bool isVisible, float height)
        {
            IsVisible = isVisible;
            Height = height;
        }

        public bool IsVisible { get; }

        public float Height { get; }
    }
}
