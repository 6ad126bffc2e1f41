/*
 * Gives an element's starting cell and how many rows and columns it spans.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout.Grid
{
    public interface IGridElement
    {
        #region Properties

        int Row { get; }

        int Column { get; }

        int RowSpan { get; }

        int ColumnSpan { get; }

        #endregion
    }
}
