using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;

namespace Briteza.Phoenix.AppSwitcher.Models.TileProviders
{
    /// <summary>
    /// Represents a provider that provides tiles for opened windows and
    /// applications saved by the user.
    /// </summary>
    public interface ITileProvider
    {
        /// <summary>
        /// An event that notifies subscribers that the open window tiles have changed.
        /// </summary>
        event EventHandler OpenWindowsChanged;

        /// <summary>
        /// Gets a collection of <see cref="WindowTile"/>s representing the opened windows/applications.
        /// </summary>
        Task<IEnumerable<WindowTile>> GetOpenWindows(int? maxResults = null);

        /// <summary>
        /// Gets a collection of <see cref="ApplicationTile"/>s representing the applications saved by the user.
        /// </summary>
        Task<IEnumerable<ApplicationTile>> GetSavedApplications(int? maxResults = null);

        /// <summary>
        /// Saves the specified application to the user's favorites.
        /// </summary>
        /// <param name="application">The application tile.</param>
        void SaveApplication(ApplicationTile application);

        /// <summary>
        /// Extracts a file path from the specified window tile and then saves the
        /// application to the user's favorites.
        /// </summary>
        void ExtractAndSaveApplication(WindowTile window);

        /// <summary>
        /// Removes the saved application from the user's favorites.
        /// </summary>
        void RemoveApplication(ApplicationTile application);
    }
}
