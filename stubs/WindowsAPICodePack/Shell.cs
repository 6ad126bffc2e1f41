// Stand-in for Microsoft.WindowsAPICodePack.Shell, which is not served. There is no Windows shell here:
// it finds no known folder, so no shell object is ever listed. A shell object holds its properties by
// canonical name.
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public interface IKnownFolder : IEnumerable<ShellObject>, IDisposable
    {
    }

    public static class KnownFolderHelper
    {
        /// <summary>
        /// Null: there are no known folders without the Windows shell.
        /// </summary>
        public static IKnownFolder FromParsingName(string parsingName) => null;
    }

    public class ShellObject
    {
        public ShellObject(string name, string parsingName, IDictionary<string, object> properties)
        {
            Name = name;
            ParsingName = parsingName;
            Properties = new ShellProperties(properties);
        }

        public string Name { get; }

        public string ParsingName { get; }

        public ShellProperties Properties { get; }

        /// <summary>
        /// Without the shell there are no thumbnails to render.
        /// </summary>
        public ShellThumbnail Thumbnail { get; } = new ShellThumbnail();
    }

    public class ShellThumbnail
    {
        public BitmapSource ExtraLargeBitmapSource => null;
    }

    public interface IShellProperty
    {
        object ValueAsObject { get; }
    }

    public class ShellProperty<T> : IShellProperty
    {
        internal ShellProperty(object value)
        {
            Value = value is T typed ? typed : default;
        }

        public T Value { get; }

        public object ValueAsObject => Value;
    }

    public class ShellProperties
    {
        private readonly IDictionary<string, object> _values;

        internal ShellProperties(IDictionary<string, object> values)
        {
            _values = values ?? new Dictionary<string, object>();
            System = new PropertySystem(this);
        }

        public PropertySystem System { get; }

        /// <summary>
        /// The property by its canonical name, e.g. "System.Link.Arguments"; null when the object has none.
        /// </summary>
        public IShellProperty GetProperty(string canonicalName) =>
            _values.TryGetValue(canonicalName, out var value) ? new ShellProperty<object>(value) : null;

        internal ShellProperty<T> Get<T>(string canonicalName) =>
            new ShellProperty<T>(_values.TryGetValue(canonicalName, out var value) ? value : null);

        public class PropertySystem
        {
            internal PropertySystem(ShellProperties properties)
            {
                Link = new PropertySystemLink(properties);
            }

            public PropertySystemLink Link { get; }
        }

        public class PropertySystemLink
        {
            private readonly ShellProperties _properties;

            internal PropertySystemLink(ShellProperties properties)
            {
                _properties = properties;
            }

            public ShellProperty<string> TargetParsingPath => _properties.Get<string>("System.Link.TargetParsingPath");

            public ShellProperty<string> Arguments => _properties.Get<string>("System.Link.Arguments");
        }
    }
}
