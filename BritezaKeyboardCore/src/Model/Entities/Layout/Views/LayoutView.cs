/*
 * Builds one view of a layout from a flat list of placed keys and sorts those placements by key
 * type. The constructor requires a non-blank id and at least one element. It then rewraps each
 * element as a text, command or prediction element, keeping its style and grid position, and joins
 * the three lists into KeyElements. Lookups by key id search that combined list.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Grid;

    using Keys.Command;
    using Keys.Prediction;
    using Keys.Text;

    using Elements;

    /// <inheritdoc />
    internal class LayoutView : ILayoutView
    {
        /// <param name="id">
        ///     <see cref="ILayoutView" /> id.
        /// </param>
        /// <param name="keyElements">
        ///     Key elements of the view.
        /// </param>
        /// <param name="groups">
        ///     Key groups of the view.
        /// </param>
        internal LayoutView(string id, IEnumerable<IKeyElement<Keys.IKey>> keyElements, IEnumerable<IGroup<string>> groups = null)
        {
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Invalid view identifier!", nameof(id));
            }

            if ((keyElements == null) || !keyElements.Any())
            {
                throw new ArgumentException("No key elements in view!", nameof(keyElements));
            }

            this.Id = id;

            var textElements = new List<IKeyElement<ITextKey>>();
            var commandElements = new List<IKeyElement<ICommandKey>>();
            var predictionElements = new List<IKeyElement<IPredictionKey>>();

            // The casts are tried in a fixed order, so a key that is both a text key and a command
            // key is filed only as text. An element whose key is none of the three types is
            // dropped and is absent from every list.
            foreach (var element in keyElements)
            {
                var textKey = element.Key as ITextKey;

                if (textKey != null)
                {
                    // Creates a new element typed to the narrower key interface, copying style,
                    // row, column and spans from the original element.
                    textElements.Add(new KeyElement<ITextKey>(textKey, element));
                    continue;
                }

                var commandKey = element.Key as ICommandKey;

                if (commandKey != null)
                {
                    commandElements.Add(new KeyElement<ICommandKey>(commandKey, element));
                    continue;
                }

                var predictionKey = element.Key as IPredictionKey;

                if (predictionKey != null)
                {
                    predictionElements.Add(new KeyElement<IPredictionKey>(predictionKey, element));
                    continue;
                }
            }

            this.TextKeyElements = textElements;
            this.CommandKeyElements = commandElements;
            this.PredictionKeyElements = predictionElements;

            // KeyElements is ordered by type, not by input order: all text elements first, then
            // command, then prediction. For input [command A, text B] it holds [B, A].
            var all = new List<IKeyElement<Keys.IKey>>();
            all.AddRange(textElements);
            all.AddRange(commandElements);
            all.AddRange(predictionElements);

            this.KeyElements = all;

            // Groups may stay null, since the parameter defaults to null and is not checked.
            this.Groups = groups;
        }

        /// <inheritdoc />
        public String Id { get; }

        /// <inheritdoc />
        public IEnumerable<IKeyElement<Keys.IKey>> KeyElements { get; }

        /// <inheritdoc />
        public IEnumerable<IKeyElement<ITextKey>> TextKeyElements { get; }

        /// <inheritdoc />
        public IEnumerable<IKeyElement<ICommandKey>> CommandKeyElements { get; }

        /// <inheritdoc />
        public IEnumerable<IKeyElement<IPredictionKey>> PredictionKeyElements { get; }

        /// <inheritdoc />
        public IEnumerable<IGroup<string>> Groups { get; }

        /// <inheritdoc />
        public IKeyElement<T> GetKeyElement<T>(String id)
            where T : Keys.IKey
        {
            var element = this.KeyElements.FirstOrDefault(e => String.Equals(e.Key?.Id, id, StringComparison.Ordinal));

            // Only the first element with the id is considered. If its key is not a T, the result
            // is null, even when a later element with the same id would match.
            return element?.Key is T ? (IKeyElement<T>)element : null;
        }

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Id: " + this.Id);

            sb.AppendLine("Keys:");

            foreach (var keyElement in this.KeyElements)
            {
                sb.AppendLine(
                    $"Key Element: {nameof(keyElement.Key.Id)}: {keyElement.Key.Id}, {nameof(keyElement.Row)}: {keyElement.Row}, {nameof(keyElement.Column)}: {keyElement.Column}, {nameof(keyElement.RowSpan)}: {keyElement.RowSpan}, {nameof(keyElement.ColumnSpan)}: {keyElement.ColumnSpan}");
            }

            return sb.ToString();
        }

        #endregion
    }
}
