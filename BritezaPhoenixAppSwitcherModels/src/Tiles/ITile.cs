using System;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Briteza.Phoenix.AppSwitcher.Models.Tiles
{
    /// <summary>
    /// Represents a tile that defines a UI used by the application switcher.
    /// </summary>
    public interface ITile
    {
        /// <summary>
        /// Gets the title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        [JsonIgnore]
        ImageSource Icon { get; }

        /// <summary>
        /// Gets the executable path.
        /// </summary>
        string ExecutablePath { get; }

        /// <summary>
        /// Gets the executable's process name.
        /// </summary>
        string ProcessName { get; }

        /// <summary>
        /// Gets the <see cref="DateTime"/> of when the tile was last updated.
        /// </summary>
        [JsonIgnore]
        DateTime LastUpdated { get; }
    }
}
