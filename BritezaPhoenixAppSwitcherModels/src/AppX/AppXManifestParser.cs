/*
 * Reads a packaged app's manifest into an AppXManifest and remembers the result per manifest path.
 * Parse first resolves the manifest file and checks the static cache. It then reads the first
 * application's Id and Square44x44Logo and the package Logo and DisplayName, using XPath that
 * FormatXPath builds and GetNodes evaluates. GetProtocol turns the Id and the package folder name
 * into a shell:appsfolder launch path, and GetDisplayName resolves an ms-resource: display name
 * through the shell's indirect-string loader. Any failure in Parse is traced and returns null, and
 * nothing is cached for it, so the next call retries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Briteza.Common.Extensions;
using Briteza.Common.PInvokes;

namespace Briteza.Phoenix.AppSwitcher.Models.AppX
{
    /// <summary>
    /// Provides parsing for an AppX manifest file.
    /// </summary>
    public static class AppXManifestParser
    {
        /// <summary>
        /// Marks a manifest value as a resource reference rather than literal text; GetDisplayName
        /// resolves only values that start with it, compared case-insensitively.
        /// </summary>
        private const string ResourceScheme = "ms-resource:";

        /// <summary>
        /// Joins the package family name and the application Id with '!', giving the app user model
        /// ID that GetProtocol builds.
        /// </summary>
        private const string AppUserModelIdFormat = "{0}!{1}";

        /// <summary>
        /// The resource index file searched for in the manifest's folder when a display name must
        /// be resolved.
        /// </summary>
        private const string ResourceFileName = "resources.pri";

        /// <summary>
        /// Matched as a case-insensitive suffix, so any file whose name ends this way counts as the
        /// manifest.
        /// </summary>
        private const string ManifestFileName = "AppxManifest.xml";

        // See https://msdn.microsoft.com/en-us/library/dd378457.aspx
        private const string IndirectStringFormat = "@{{{0}? {1}}}";

        private const string ResourceKeyFormat = "ms-resource://{0}/{1}";

        // Necessary alternative for some apps
        private const string AlternativeResourceKeyFormat = "ms-resource://{0}/resources/{1}";

        /// <summary>
        /// The backslash is escaped in the literal; the result is shell:appsfolder followed by the
        /// app user model ID.
        /// </summary>
        private const string LaunchAppByAppUserModelIdFormat = "shell:appsfolder\\{0}";

        /// <summary>
        /// Static and shared by all callers; entries are never removed, so a parsed manifest stays
        /// cached for the life of the process.
        /// </summary>
        private static readonly IDictionary<string, AppXManifest> CachedManifests = new Dictionary<string, AppXManifest>();

        /// <summary>
        /// Parses the AppX manifest file at the specified path.
        /// </summary>
        public static AppXManifest Parse(string path)
        {
            try
            {
                // Null, blank and nonexistent paths return null before any file I/O that could
                // throw.
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    return null;
                }

                // A path to another file in the package folder, such as the executable, is
                // redirected to the first file beside it whose name ends with the manifest name.
                if (!path.EndsWith(ManifestFileName, StringComparison.OrdinalIgnoreCase))
                {
                    // Path is not the manifest, try to find the manifest in the same folder
                    var directory = Path.GetDirectoryName(path);
                    if (string.IsNullOrEmpty(directory))
                    {
                        return null;
                    }
                    path = Directory.GetFiles(directory).FirstOrDefault(
                        it => it.EndsWith(ManifestFileName, true, CultureInfo.InvariantCulture)
                    );
                    if (string.IsNullOrEmpty(path))
                    {
                        return null;
                    }
                }

                // See if the manifest has already been read
                var previouslyCachedManifest = CachedManifests.FirstOrDefault(a => string.Equals(a.Key, path, StringComparison.OrdinalIgnoreCase));
                // FirstOrDefault yields a default pair with a null Value when no key matches, so
                // null means not cached; the scan compares keys case-insensitively.
                if (previouslyCachedManifest.Value != null)
                {
                    return previouslyCachedManifest.Value;
                }

                // Parse the manifest
                var manifest = new AppXManifest();
                // Malformed or unreadable XML throws here and is caught below, returning null.
                var xmlDocument = XDocument.Load(path);

                var xPath = FormatXPath(
                    ("Package", string.Empty),
                    ("Applications", string.Empty),
                    ("Application", "1"),
                    ("@Id", string.Empty)
                );
                manifest.ApplicationId = GetNodes<XAttribute>(xmlDocument, xPath)?.FirstOrDefault()?.Value;
                // Needs ApplicationId to be set first; a missing Id makes GetProtocol return null.
                manifest.Protocol = GetProtocol(manifest.ApplicationId, path);

                // Assets
                xPath = FormatXPath(
                    ("Package", string.Empty),
                    ("Applications", string.Empty),
                    ("Application", "1"),
                    ("VisualElements", "1"),
                    ("@Square44x44Logo", string.Empty)
                );
                manifest.Square44x44Logo = GetNodes<XAttribute>(xmlDocument, xPath)?.FirstOrDefault()?.Value;

                // Logo
                xPath = FormatXPath(
                    ("Package", string.Empty),
                    ("Properties", string.Empty),
                    ("Logo", string.Empty)
                );
                // Logo and DisplayName are element text, read as XElement, while Id and
                // Square44x44Logo are attributes.
                manifest.Logo = GetNodes<XElement>(xmlDocument, xPath)?.FirstOrDefault()?.Value;

                // Display name
                xPath = FormatXPath(
                    ("Package", string.Empty),
                    ("Properties", string.Empty),
                    ("DisplayName", string.Empty)
                );
                var displayName = GetNodes<XElement>(xmlDocument, xPath)?.FirstOrDefault()?.Value;
                // Literal names are kept as read; ms-resource: names are replaced by the resolved
                // string, or null.
                manifest.DisplayName = GetDisplayName(displayName, path);

                // Stored under the resolved manifest path, so a later call that passes the
                // executable path is redirected first and then still hits the cache.
                CachedManifests[path] = manifest;
                return manifest;
            }
            catch (Exception ex)
            {
                // File, XML and resource errors all end here; no entry is cached for them.
                System.Diagnostics.Trace.TraceError($"Failed to load AppX manifest from: {path}\n{ex}");
                return null;
            }
        }

        private static string GetProtocol(string appId, string manifestPath)
        {
            var directoryName = GetDirectoryName(manifestPath);
            if (string.IsNullOrWhiteSpace(appId) || string.IsNullOrWhiteSpace(manifestPath) || string.IsNullOrWhiteSpace(directoryName))
            {
                System.Diagnostics.Trace.TraceWarning($"Failed to extract AppX protocol! [AppId = {appId}, Manifest path = {manifestPath}, Manifest directory = {directoryName}]");
                return null;
            }

            var nameParts = directoryName.Split('_');
            if (nameParts.Length < 2)
            {
                System.Diagnostics.Trace.TraceWarning($"Failed to extract AppX protocol! Format of the manifest directory name was unexpected. [Manifest directory = {directoryName}]");
                return null;
            }

            var applicationName = nameParts.First();
            var applicationPublisher = nameParts.Last();
            // The first and last parts form the family name, Foo.Bar_abc123 in the example.
            var packageFamilyName = $"{applicationName}_{applicationPublisher}";
            var appUserModelId = string.Format(CultureInfo.InvariantCulture, AppUserModelIdFormat, packageFamilyName, appId);
            // With Id App the result is shell:appsfolder\Foo.Bar_abc123!App.
            return string.Format(CultureInfo.InvariantCulture, LaunchAppByAppUserModelIdFormat, appUserModelId);
        }

        private static string GetDisplayName(string displayName, string manifestPath)
        {
            // Null, blank and literal names pass through unchanged.
            if (string.IsNullOrWhiteSpace(displayName) || !displayName.StartsWith(ResourceScheme, StringComparison.OrdinalIgnoreCase))
            {
                return displayName;
            }

            var directory = Path.GetDirectoryName(manifestPath);
            if (string.IsNullOrWhiteSpace(directory))
            {
                return null;
            }

            try
            {
                var resourceFilePath = Directory.GetFiles(directory, ResourceFileName).FirstOrDefault();
                // Strips the scheme, so ms-resource:AppName becomes AppName.
                var realDisplayName = displayName.Replace(ResourceScheme, string.Empty);
                var directoryName = GetDirectoryName(manifestPath);
                // Takes only the text before the first underscore, Foo.Bar in the earlier example,
                // as the resource authority.
                var packageFamilyName = directoryName.Split('_').FirstOrDefault();
                var resourceKey = string.Format(CultureInfo.InvariantCulture, ResourceKeyFormat, packageFamilyName, realDisplayName);
                var alternativeResourceKey = string.Format(CultureInfo.InvariantCulture, AlternativeResourceKeyFormat, packageFamilyName, realDisplayName);
                // Four candidates are tried in order: the resources.pri path with the plain key,
                // then with the /resources/ key, then the package folder name with each key. The
                // first one that resolves wins. If no resources.pri exists, the null path formats
                // as empty text.
                return LoadIndirectString(
                    string.Format(CultureInfo.InvariantCulture, IndirectStringFormat, resourceFilePath, resourceKey),
                    string.Format(CultureInfo.InvariantCulture, IndirectStringFormat, resourceFilePath, alternativeResourceKey),
                    string.Format(CultureInfo.InvariantCulture, IndirectStringFormat, directoryName, resourceKey),
                    string.Format(CultureInfo.InvariantCulture, IndirectStringFormat, directoryName, alternativeResourceKey));
            }
            catch (Exception ex)
            {
                // A failure here only nulls the display name; Parse still fills the other fields
                // and caches the manifest.
                System.Diagnostics.Trace.TraceWarning($"Failed to get display name! [DisplayName = {displayName}, Manifest = {manifestPath}]\n{ex}");
                return null;
            }
        }

        /// <summary>
        /// Returns the name of the folder that holds path, not the full directory path, and returns
        /// null when path has no parent.
        /// </summary>
        private static string GetDirectoryName(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                return new DirectoryInfo(directory).Name;
            }
            return null;
        }

        private static string LoadIndirectString(params string[] indirectStrings)
        {
            // One 1024-character buffer is reused for every attempt, and its capacity is passed as
            // the size to the native call.
            var sb = new StringBuilder(1024);
            foreach (var indirectString in indirectStrings)
            {
                // A zero HRESULT means success; any other result moves on to the next candidate,
                // and null is returned if none succeeds.
                if (NativeMethods.SHLoadIndirectString(indirectString, sb, sb.Capacity, IntPtr.Zero) == 0)
                {
                    return sb.ToString();
                }
            }
            return null;
        }

        private static string FormatXPath(params (string name, string predicate)[] parts)
        {
            var sb = new StringBuilder();
            foreach (var part in parts)
            {
                sb.Append("/");
                // Element steps match by local-name(), so the manifest's default XML namespace
                // needs no namespace manager; parts starting with @ are appended unchanged as
                // attribute steps.
                sb.Append(part.name.StartsWith("@", StringComparison.Ordinal) ? part.name : "*[local-name() = '" + part.name + "']");
                if (!string.IsNullOrWhiteSpace(part.predicate))
                {
                    // A predicate such as "1" becomes [1], which selects the first matching
                    // element.
                    sb.Append("[" + part.predicate + "]");
                }
            }
            return sb.ToString();
        }

        private static IEnumerable<T> GetNodes<T>(XNode xNode, string xPath)
        {
            try
            {
                // XPathEvaluate returns object; a node-set result is enumerable and is cast lazily
                // to T. An evaluation error returns null, which callers absorb with ?.
                return (xNode.XPathEvaluate(xPath) as IEnumerable)?.Cast<T>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
