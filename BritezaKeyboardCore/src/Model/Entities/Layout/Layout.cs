/*
 * Holds one keyboard layout: its identifier, version, language, grid size, the full set of keys
 * and the views that place them. The constructor validates every argument before assigning
 * anything. A constructed layout therefore has a non-blank id, at least one row and one column, a
 * version, a language, and non-empty key and view collections. Lookups filter the stored key
 * collection by interface type with OfType and match identifiers with an ordinal, case-sensitive
 * comparison, returning the type's default when nothing matches.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Keys;
    using Keys.Command;
    using Keys.Text;

    using Views;

    /// <inheritdoc />
    internal class Layout : ILayout
    {
        /// <param name="id">
        ///     <see cref="ILayout" /> identifier.
        /// </param>
        /// <param name="version">
        ///     <see cref="ILayoutVersion" />.
        /// </param>
        /// <param name="language">
        ///     <see cref="ILayoutLanguage" />.
        /// </param>
        /// <param name="rows">
        ///     Layout amount of rows.
        /// </param>
        /// <param name="columns">
        ///     Layout amount of columns.
        /// </param>
        /// <param name="keys">
        ///     Collection of <see cref="IKey" />s.
        /// </param>
        /// <param name="views">
        ///     Collection of <see cref="ILayoutView" />s.
        /// </param>
        internal Layout(
            String id,
            ILayoutVersion version,
            ILayoutLanguage language,
            Int32 rows,
            Int32 columns,
            IEnumerable<IKey> keys,
            IEnumerable<ILayoutView> views)
        {
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Invalid layout identifier!", nameof(id));
            }

            if (rows < 1)
            {
                throw new ArgumentException("Rows must be greater than 1!", nameof(rows));
            }

            if (columns < 1)
            {
                throw new ArgumentException("Columns must be greater than 1!", nameof(columns));
            }

            // Any() enumerates the start of the sequence. The collection is stored as passed, so a
            // lazily built sequence is enumerated again by every later lookup.
            if ((keys == null) || !keys.Any())
            {
                throw new ArgumentException("No keys in the layout!", nameof(keys));
            }

            if ((views == null) || !views.Any())
            {
                throw new ArgumentException("No views!", nameof(views));
            }

            this.Id = id;
            // A null version or language is reported as an ArgumentException rather than an
            // ArgumentNullException, matching the other checks.
            this.Version = version ?? throw new ArgumentException("Invalid version!", nameof(version));
            this.Language = language ?? throw new ArgumentException("Invalid language!", nameof(language));
            this.Rows = rows;
            this.Columns = columns;
            this.Keys = keys;
            this.Views = views;
        }

        /// <inheritdoc />
        public String Id { get; }

        /// <inheritdoc />
        public ILayoutVersion Version { get; }

        /// <inheritdoc />
        public ILayoutLanguage Language { get; }

        /// <inheritdoc />
        public Int32 Rows { get; }

        /// <inheritdoc />
        public Int32 Columns { get; }

        /// <inheritdoc />
        public IEnumerable<IKey> Keys { get; }

        /// <inheritdoc />
        public IEnumerable<ILayoutView> Views { get; }

        /// <inheritdoc />
        public T GetKey<T>(String id)
            where T : IKey
        {
            var keys = this.GetKeys<T>();

            if (keys == null)
            {
                return default(T);
            }

            // Searches only among keys of type T, so an id that exists under another key type
            // yields default(T), which is null for interface types. With duplicate ids, the first
            // key in collection order wins.
            return keys.FirstOrDefault(key => String.Equals(key.Id, id, StringComparison.Ordinal));
        }

        /// <inheritdoc />
        public IEnumerable<T> GetKeys<T>()
            where T : IKey
        {
            // OfType both filters and casts, so a key that implements several key interfaces
            // appears in the result for each of them.
            return this.Keys.OfType<T>();
        }

        /// <inheritdoc />
        public ILayoutView GetView(String id)
        {
            var views = this.Views;

            // Returns null when no view has exactly this id. With duplicate ids, the first view in
            // collection order is returned.
            return views?.FirstOrDefault(view => String.Equals(view.Id, id, StringComparison.Ordinal));
        }

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Keyboard Layout");
            sb.AppendLine("Id: " + this.Id);
            sb.AppendLine($"{nameof(this.Rows)}: {this.Rows}, {nameof(this.Columns)}: {this.Columns}");
            sb.AppendLine($"{nameof(this.Version)}: {this.Version}");
            sb.AppendLine($"{nameof(this.Language)}: {this.Language}");

            // Text Keys...
            sb.AppendLine("Text Keys:");

            // Only text and command keys are listed here; keys of other types, such as prediction
            // keys, appear in this output only through the views' element lists.
            foreach (var key in this.GetKeys<ITextKey>())
            {
                sb.AppendLine("Text Key: ").AppendLine(key.ToString());
            }

            // Command Keys...
            sb.AppendLine("Command Keys:");

            foreach (var key in this.GetKeys<ICommandKey>())
            {
                sb.AppendLine("Command Key: ").AppendLine(key.ToString());
            }

            sb.AppendLine("Views:");

            foreach (var view in this.Views)
            {
                sb.Append("View: ").AppendLine(view.ToString());
            }

            return sb.ToString();
        }

        #endregion
    }
}
