using System;
using System.Windows.Media;

namespace Briteza.Phoenix.AppSwitcher.Models.Caches.Icon
{
    /// <summary>
    /// Represents a cache that provides icons for windows.
    /// </summary>
    public interface IIconCache
    {
        /// <summary>
        /// Gets the icon of the executable from its path. If an icon cannot be retrieved from
        /// the executable path (this can be the case for UWP apps), it tries to get the icon
        /// from the window itself. 
        /// </summary>
        /// <param name="executablePath">The path to the executable.</param>
        /// <param name="windowHandle">A handle to the window.</param>
        /// <returns>An <see cref="ImageSource"/> that contains the icon.</returns>
        ImageSource GetOrCreateIcon(string executablePath, IntPtr windowHandle);
    }
}
