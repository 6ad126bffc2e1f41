using System;
using System.IO;

namespace Briteza.Phoenix.Core.Utils
{
    public static class Paths
    {
        /// <summary>
        /// The app switcher's folder under the user's application data.
        /// </summary>
        public static string AppSwitcherDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Example Assistive", "Phoenix", "App Switcher");
    }
}

namespace Briteza.Phoenix.Core.Features
{
    /// <summary>
    /// The feature flags in force, handed in by the host.
    /// </summary>
    public interface IFeatureFlagsRouter
    {
        bool AppSwitcherPinSearchMode { get; }
    }
}
