// Stand-in for Windows.Phone.UI.Input (WinRT, Windows Phone): the phone's hardware Back button.
using System;

namespace Windows.Phone.UI.Input
{
    public static class HardwareButtons
    {
        public static event EventHandler<BackPressedEventArgs> BackPressed;

        internal static bool PressBack()
        {
            var args = new BackPressedEventArgs();
            BackPressed?.Invoke(null, args);
            return args.Handled;
        }

        internal static void Release()
        {
            BackPressed = null;
        }
    }

    public sealed class BackPressedEventArgs
    {
        public bool Handled { get; set; }
    }
}
