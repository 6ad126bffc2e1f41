/*
 * Places a key on the layout grid with a style id; the covariant T lets any element be read as
 * IKeyElement<IKey>.
 */
using Briteza.Keyboard.Core.Model.Entities.Layout.Grid;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Elements
{
    public interface IKeyElement<out T> : IGridElement where T : IKey
    {
        #region Properties

        T Key { get; }

        string Style { get; }

        #endregion
    }
}
