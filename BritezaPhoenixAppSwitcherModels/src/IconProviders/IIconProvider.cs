using System;
using System.Windows.Media;

namespace Briteza.Phoenix.AppSwitcher.Models.IconProviders
{
    /// <summary>
    /// Defines a mechanism for extracting icons from various sources.
    /// </summary>
    public interface IIconProvider
    {
        /// <summary>
        /// Gets the icon form the specified window.
        /// </summary>
        /// <param name="windowHandle">A handle to the window.</param>
        /// <returns>An <see cref="ImageSource"/> representing the icon.</returns>
        ImageSource GetIconFromWindow(IntPtr windowHandle);

        /// <summary>
        /// Gets the icon form the specified executable/file.
        /// </summary>
        /// <param name="executableFilePath">The path to the executable/file.</param>
        /// <returns>An <see cref="ImageSource"/> representing the icon.</returns>
        ImageSource GetIconFromExecutable(string executableFilePath);
    }
}
