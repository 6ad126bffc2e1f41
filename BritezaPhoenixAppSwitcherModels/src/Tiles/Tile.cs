using System;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Briteza.Phoenix.AppSwitcher.Models.Tiles
{
    /// <inheritdoc />
    public abstract class Tile : ITile
    {
        private string _title;

        protected Tile(string title, ImageSource icon, string executablePath, string processName)
        {
            _title = title;
            Icon = icon;
            ExecutablePath = executablePath;
            ProcessName = processName;
            LastUpdated = DateTime.Now;
        }

        /// <summary>
        /// Setting the title updates <see cref="LastUpdated"/>.
        /// </summary>
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                LastUpdated = DateTime.Now;
            }
        }

        [JsonIgnore]
        public ImageSource Icon { get; set; }

        public string ExecutablePath { get; }

        public string ProcessName { get; }

        [JsonIgnore]
        public DateTime LastUpdated { get; private set; }
    }

    /// <summary>
    /// A saved application: launched through its uri when it has one, else its executable with the arguments.
    /// </summary>
    public class ApplicationTile : Tile
    {
        public ApplicationTile(string caption, ImageSource icon, string executablePath, string processName, string uri, string args)
            : base(caption, icon, executablePath, processName)
        {
            Uri = uri;
            Args = args;
        }

        /// <summary>
        /// Reads a tile back from the JSON it is saved as, without its icon.
        /// </summary>
        [JsonConstructor]
        private ApplicationTile(string title, string executablePath, string processName, string uri, string args)
            : this(title, null, executablePath, processName, uri, args)
        {
        }

        public string Uri { get; }

        public string Args { get; }
    }

    /// <summary>
    /// An open window.
    /// </summary>
    public class WindowTile : Tile
    {
        public WindowTile(IntPtr handle, string title, ImageSource icon, string executablePath, string processName)
            : base(title, icon, executablePath, processName)
        {
            Handle = handle;
        }

        [JsonIgnore]
        public IntPtr Handle { get; }
    }
}
