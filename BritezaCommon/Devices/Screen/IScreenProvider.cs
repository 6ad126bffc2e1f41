using System;

namespace Briteza.Common.Devices.Screen
{
    /// <summary>
    /// Gives the screen that something is shown on, and tells when it changes.
    /// </summary>
    public interface IScreenProvider
    {
        event EventHandler<ScreenChangedEventArgs> ScreenChanged;

        System.Windows.Forms.Screen Screen { get; }
    }

    public class ScreenChangedEventArgs : EventArgs
    {
        public ScreenChangedEventArgs(System.Windows.Forms.Screen screen)
        {
            Screen = screen;
        }

        public System.Windows.Forms.Screen Screen { get; }
    }
}
