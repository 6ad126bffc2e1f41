using System;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;

namespace Briteza.Phoenix.AppSwitcher.Models.Caches.Window
{
    /// <summary>
    /// Represents a cache that caches <see cref="WindowTile"/> instances.
    /// </summary>
    public interface IWindowTileCache : IDisposable
    {
        /// <summary>
        /// Gets or creates a <see cref="WindowTile"/> representing the window.
        /// </summary>
        /// <param name="windowHandle">A handle to the window.</param>
        /// <returns>A <see cref="WindowTile"/> instance.</returns>
        WindowTile GetOrCreateWindowTile(IntPtr windowHandle);
    }
}
