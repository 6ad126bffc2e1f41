using System;
using System.Collections.Generic;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;

namespace Briteza.Phoenix.AppSwitcher.Models.TileProviders.Application
{
    /// <summary>
    /// Represents a provider that manages the user's saved applications.
    /// </summary>
    public interface IApplicationTileProvider : IDisposable
    {
        /// <summary>
        /// Gets a collection of all saved <see cref="ApplicationTile"/>s.
        /// </summary>
        IEnumerable<ApplicationTile> GetApplications(int? maxResults = null);

        /// <summary>
        /// Saves the specified application to the user's favorites.
        /// </summary>
        /// <param name="applicationTile">The application tile.</param>
        void SaveApplication(ApplicationTile applicationTile);

        /// <summary>
        /// Removes the specified application from the user's favorites.
        /// </summary>
        void RemoveApplication(ApplicationTile application);
    }

    /// <summary>
    /// Represents a file in which application tiles are written.
    /// </summary>
    public interface IApplicationTilesFile : IDisposable
    {
        /// <summary>
        /// Gets the path to the file.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Reads a list of <see cref="ApplicationTile"/>s from a file.
        /// </summary>
        /// <returns>An enumerable of <see cref="ApplicationTile"/>s.</returns>
        IEnumerable<ApplicationTile> Read();

        /// <summary>
        /// Writes a list of <see cref="ApplicationTile"/>s to a file.
        /// </summary>
        /// <param name="applicationTiles">An enumerable of <see cref="ApplicationTile"/>s.</param>
        bool Write(IEnumerable<ApplicationTile> applicationTiles);
    }
}
