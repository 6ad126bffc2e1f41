namespace Briteza.Keyboard.Core.Model.Entities.Layout.Elements
{
    using Grid;

    using Keys;

    /// <inheritdoc />
    internal class KeyElement<T> : GridElement, IKeyElement<T>
        where T : IKey
    {
        /// <param name="key">
        ///     <see cref="IKeyElement{T}" /> <see cref="IKey" />.
        /// </param>
        /// <param name="style">
        ///     <see cref="IKeyElement{T}" /> style.
        /// </param>
        /// <param name="row">
        ///     <see cref="IGridElement" />.<see cref="GridElement.Row" />
        /// </param>
        /// <param name="column">
        ///     <see cref="IGridElement" />.<see cref="GridElement.Column" />
        /// </param>
        /// <param name="rowSpan">
        ///     <see cref="IGridElement" />.<see cref="GridElement.RowSpan" />
        /// </param>
        /// <param name="columnSpan">
        ///     <see cref="IGridElement" />.<see cref="GridElement.ColumnSpan" />
        /// </param>
        internal KeyElement(T key, string style, int row, int column, int rowSpan, int columnSpan)
        : base(row, column, rowSpan, columnSpan)
        {
            // Key and style are stored without checks; a null key is accepted here.
            this.Key = key;
            this.Style = style;
        }

        /// <inheritdoc />
        internal KeyElement(
            T key,
            IKeyElement<IKey> keyElement)
            : this(key, keyElement.Style, keyElement.Row, keyElement.Column, keyElement.RowSpan, keyElement.ColumnSpan)
        {
        }

        #region Implementation of IKeyElement<out T>

        /// <inheritdoc />
        public T Key { get; }

        /// <inheritdoc />
        public string Style { get; }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override string ToString() => $"{this.Key}, {base.ToString()}, {nameof(KeyElement<T>)}.{nameof(this.Style)}: {this.Style}";

        #endregion
    }
}
