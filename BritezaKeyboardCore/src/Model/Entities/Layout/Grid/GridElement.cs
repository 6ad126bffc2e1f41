/*
 * Holds the fixed position and extent of an element in the layout grid: a row, a column, and how
 * many rows and columns it spans. The constructor rejects any negative value with an
 * ArgumentException that names the offending parameter. All four properties have only getters, so
 * the values cannot change after construction.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout.Grid
{
    using System;

    /// <inheritdoc />
    internal class GridElement : IGridElement
    {
        /// <param name="row">
        ///     <see cref="IGridElement" /> row.
        /// </param>
        /// <param name="column">
        ///     <see cref="IGridElement" /> column.
        /// </param>
        /// <param name="rowSpan">
        ///     <see cref="IGridElement" /> row span.
        /// </param>
        /// <param name="columnSpan">
        ///     <see cref="IGridElement" /> column span.
        /// </param>
        internal GridElement(int row, int column, int rowSpan, int columnSpan)
        {
            // Checks run in the order row, column, row span, column span, so only the first
            // negative value is reported. Zero passes every check, and nothing here compares the
            // values with a layout's size.
            if (row < 0)
            {
                throw new ArgumentException("Invalid row: " + row, nameof(row));
            }

            if (column < 0)
            {
                throw new ArgumentException("Invalid column: " + column, nameof(column));
            }

            if (rowSpan < 0)
            {
                throw new ArgumentException("Invalid row span: " + rowSpan, nameof(rowSpan));
            }

            if (columnSpan < 0)
            {
                throw new ArgumentException("Invalid column span: " + columnSpan, nameof(columnSpan));
            }

            // Values are assigned only after all four checks pass, so no instance exists with a
            // negative value.
            this.Row = row;
            this.Column = column;
            this.RowSpan = rowSpan;
            this.ColumnSpan = columnSpan;
        }

        #region Implementation of IGridElement

        /// <inheritdoc />
        public int Row { get; }

        /// <inheritdoc />
        public int Column { get; }

        /// <inheritdoc />
        public int RowSpan { get; }

        /// <inheritdoc />
        public int ColumnSpan { get; }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override string ToString() => $"{nameof(this.Row)}: {this.Row}, {nameof(this.Column)}: {this.Column}, {nameof(this.RowSpan)}: {this.RowSpan}, {nameof(this.ColumnSpan)}: {this.ColumnSpan}";

        #endregion
    }
}
