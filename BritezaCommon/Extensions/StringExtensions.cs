using System.IO;

namespace Briteza.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for null, empty and whitespace-only strings.
        /// </summary>
        public static bool IsWhitespace(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// Creates the directory that the string names, with its parents, if it does not exist.
        /// </summary>
        public static DirectoryInfo CreateDirectory(this string path) => Directory.CreateDirectory(path);
    }
}
