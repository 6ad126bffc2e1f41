/*
 * Finds icons for Store apps by reading the package manifest at the given path rather than asking
 * the window, so GetIconFromWindow always returns null. It prefers the manifest's Square44x44Logo
 * and falls back to its Logo, resolving each to the largest matching image file on disk by the
 * scale or targetsize number in the file name. A per-package filter can override that choice when
 * the package folder name starts with a filter key. Images are loaded from file and frozen;
 * missing files or failed lookups yield null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Briteza.Common.Logging;
using Briteza.Phoenix.AppSwitcher.Models.AppX;

namespace Briteza.Phoenix.AppSwitcher.Models.IconProviders.WindowsStoreApplication
{
    public class WindowsStoreAppIconProvider : IconProviderBase
    {
        private const string ClassId = nameof(WindowsStoreAppIconProvider);
        /// <summary>
        /// Maps a package folder name prefix to a selector that receives the assets already sorted
        /// largest first and returns a preferred path or null.
        /// </summary>
        private Dictionary<string, Func<IEnumerable<Asset>, string>> _iconFilters;

        public WindowsStoreAppIconProvider(ILog logger) : base(logger)
        {
            InitializeIconFilters();
        }

        public override ImageSource GetIconFromWindow(IntPtr windowHandle)
        {
            return null;
        }

        public override ImageSource GetIconFromExecutable(string executableFilePath)
        {
            // The given path is parsed as the manifest, and its folder is treated as the package
            // root that logo resource paths resolve against.
            var appXManifest = AppXManifestParser.Parse(executableFilePath);
            if (appXManifest == null)
                return null;

            var manifestDirectoryPath = Path.GetDirectoryName(executableFilePath);
            if (string.IsNullOrWhiteSpace(manifestDirectoryPath))
                return null;

            // The square logo wins when it loads; a missing or unloadable one falls back to Logo.
            if (!string.IsNullOrWhiteSpace(appXManifest.Square44x44Logo))
            {
                var squareLogo = LoadImage(GetLargestLogo(manifestDirectoryPath, appXManifest.Square44x44Logo));
                if (squareLogo != null)
                    return squareLogo;
            }

            return string.IsNullOrWhiteSpace(appXManifest.Logo)
                ? null
                : LoadImage(GetLargestLogo(manifestDirectoryPath, appXManifest.Logo));
        }

        /// <summary>
        /// File.Exists is false for null, so a null path from GetLargestLogo simply yields null.
        /// </summary>
        private static ImageSource LoadImage(string imagePath)
        {
            if (!File.Exists(imagePath))
                return null;

            var image = new BitmapImage(new Uri(imagePath));
            if (!image.CanFreeze)
                return null;

            image.Freeze();
            return image;
        }

        /// <summary>
        /// Upper-cases both strings, splits the name on the attribute and reads the first run of
        /// digits in the piece after its first occurrence. Example:
        /// "Logo.targetsize-48_altform-unplated" with "targetsize" splits into "LOGO." and
        /// "-48_ALTFORM-UNPLATED", and the digits "48" stop at "_", giving 48. No split or no
        /// digits gives null.
        /// </summary>
        private static int? ExtractSize(string fileName, string attribute)
        {
            fileName = fileName.ToUpperInvariant();
            attribute = attribute.ToUpperInvariant();

            var splits = fileName.Split(new[]
                {
                    attribute
                },
                StringSplitOptions.RemoveEmptyEntries);

            if (splits.Length < 2)
                return null;

            var scaleSubstring = splits[1];
            var scaleString = string.Empty;
            var stopWhenNotDigit = false;

            foreach (var character in scaleSubstring)
            {
                if (char.IsDigit(character))
                {
                    stopWhenNotDigit = true;
                    scaleString += character;
                }
                else if (stopWhenNotDigit)
                    break;
            }

            return int.TryParse(scaleString, out var scale)
                ? scale
                : (int?) null;
        }

        /// <summary>
        /// Expects a resource path with a folder part, such as "Assets\Logo.png", and searches
        /// recursively for "Logo*" under that folder, or under the package's Assets folder whenever
        /// one exists. A resource without a folder part returns null.
        /// </summary>
        private string GetLargestLogo(string path, string resourceName)
        {
            if (string.IsNullOrWhiteSpace(resourceName))
                return null;

            try
            {
                var resourceDirectory = Path.GetDirectoryName(resourceName);
                if (string.IsNullOrWhiteSpace(resourceDirectory))
                    return null;

                var searchPattern = $"{Path.GetFileNameWithoutExtension(resourceName)}*";
                var searchInPath = Path.Combine(path, resourceDirectory);

                var assetsFolderPath = Path.Combine(path, "Assets");
                if (Directory.Exists(assetsFolderPath))
                    searchInPath = assetsFolderPath;

                var files = Directory.GetFiles(searchInPath, searchPattern, SearchOption.AllDirectories);
                var logoInfos = new List<Asset>();
                foreach (var file in files)
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    // Scale is tried before targetsize; files with neither get -1 and sort last.
                    var size = ExtractSize(name, "scale") ?? ExtractSize(name, "targetsize") ?? -1;
                    logoInfos.Add(new Asset(name, file, size));
                }

                // Largest size first, then shorter name, so "Logo.scale-200" beats
                // "Logo.scale-100", and a plain "Logo.targetsize-48" beats
                // "Logo.targetsize-48_altform-unplated".
                var orderedFilePathsAndNames = logoInfos
                    .OrderByDescending(asset => asset.Size)
                    .ThenBy(asset => asset.Name.Length)
                    .ToList();

                var returnPath = orderedFilePathsAndNames.FirstOrDefault()?.Path;
                // FirstOrDefault on a dictionary yields a default pair with a null Value when no
                // key matches, which the next check treats as no filter.
                var iconFilterExpression = _iconFilters.FirstOrDefault(pair =>
                    new DirectoryInfo(path).Name.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase));

                if (iconFilterExpression.Value == null)
                    return returnPath;

                try
                {
                    // The filter's path is used only if it is non-blank and exists; otherwise, or
                    // if the filter throws, the largest asset stays.
                    var filterReturnPath = iconFilterExpression.Value(orderedFilePathsAndNames);
                    if (!string.IsNullOrWhiteSpace(filterReturnPath) && File.Exists(filterReturnPath))
                        returnPath = filterReturnPath;
                }
                catch (Exception ex)
                {
                    Logger.WarnCallerData(ClassId, $"Failed to filter icon path for {Path.Combine(path, resourceName)}.",
                        ex);
                }

                return returnPath;
            }
            catch (Exception ex)
            {
                // An error such as a missing search folder in Directory.GetFiles is logged and
                // ends in null.
                Logger.ErrorCallerData(ClassId, $"Failed to get largest icon path for {Path.Combine(path, resourceName)}.",
                    ex);
            }

            return null;
        }

        private void InitializeIconFilters()
        {
            // The single entry picks the first asset, hence the largest, whose name ends in
            // "altform-unplated".
            _iconFilters = new Dictionary<string, Func<IEnumerable<Asset>, string>>
            {
                ["Microsoft.MicrosoftEdge"] = orderedFilePathsAndNames
                    => orderedFilePathsAndNames
                        .FirstOrDefault(appXLogo => appXLogo.Name.EndsWith("altform-unplated", StringComparison.OrdinalIgnoreCase))
                        ?.Path,
            };
        }
    }
}
