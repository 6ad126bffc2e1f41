namespace Briteza.Phoenix.AppSwitcher.Utils
{
    using System.IO;

    public static class PathUtils
    {
        private const string ManifestFileName = "AppxManifest.xml";

        /// <summary>
        /// True for a file inside an AppX package folder, which holds the package's manifest.
        /// </summary>
        public static bool IsAppXPath(this string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            var directory = Path.GetDirectoryName(path);
            return !string.IsNullOrEmpty(directory) && File.Exists(Path.Combine(directory, ManifestFileName));
        }
    }
}
