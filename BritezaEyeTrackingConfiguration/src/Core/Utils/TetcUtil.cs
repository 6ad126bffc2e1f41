using System;
using System.IO;

namespace Briteza.EyeTracking.Core.Utils.Tetc
{
    public class TetcUtil
    {
        private static readonly Lazy<TetcUtil> LazyInstance = new Lazy<TetcUtil>(() => new TetcUtil());

        public static TetcUtil Instance => LazyInstance.Value;

        /// <summary>
        /// Whether the tracker's runtime is installed, by its install folder.
        /// </summary>
        public bool IsTetcInstalled =>
            Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Tobii", "Tobii EyeX"));
    }
}
