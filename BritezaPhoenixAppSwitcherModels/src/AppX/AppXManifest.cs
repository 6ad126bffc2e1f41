namespace Briteza.Phoenix.AppSwitcher.Models.AppX
{
    /// <summary>
    /// Represents an AppX manifest file.
    /// </summary>
    public class AppXManifest
    {
        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the application logo.
        /// </summary>
        public string Logo { get; set; }

        /// <summary>
        /// Gets or sets the small logo.
        /// </summary>
        public string Square44x44Logo { get; set; }

        /// <summary>
        /// Gets or sets the path to the AUMID that represents the app. Launching
        /// the app can be done through this path.
        /// </summary>
        public string Protocol { get; set; }
    }
}
