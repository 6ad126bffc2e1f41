using System;
using System.Collections.Generic;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;

namespace Briteza.Phoenix.AppSwitcher.Models.TileProviders.Window
{
    /// <summary>
    /// Represents a provider that provides a collection of tiles representing opened windows.
    /// </summary>
    public interface IWindowTileProvider : IDisposable
    {
        /// <summary>
        /// An event that notifies subscribers that the open window tiles have changed.
        /// </summary>
        event EventHandler OpenWindowsChanged;

        /// <summary>
        /// Gets a collection of <see cref="WindowTile"/>s representing the opened windows.
        /// </summary>
        IEnumerable<WindowTile> GetOpenWindows(int? maxResults = null);
    }
}
