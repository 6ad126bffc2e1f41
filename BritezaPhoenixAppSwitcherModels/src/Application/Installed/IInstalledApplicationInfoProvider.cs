using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Briteza.Phoenix.AppSwitcher.Models.Tiles;

namespace Briteza.Phoenix.AppSwitcher.Models.Application.Installed
{
    /// <summary>
    /// Provides a list of <see cref="ApplicationTile"/>s for installed applications.
    /// </summary>
    public interface IInstalledApplicationInfoProvider
    {
        /// <summary>
        /// An event that notifies subscribers that the installed applications has been
        /// updated.
        /// </summary>
        event EventHandler InstalledApplicationsUpdated;

        /// <summary>
        /// Gets a collection of <see cref="ApplicationTile"/>s representing the installed applications.
        /// </summary>
        Task<IEnumerable<ApplicationTile>> GetInstalledApplications(Func<ApplicationTile, bool> predicate = null, int? maxResults = null);

        /// <summary>
        /// Refreshes the <see cref="ApplicationTile"/>s representing the installed applications.
        /// </summary>
        void RefreshInstalledApplications();
    }
}
