/*
 * Pairs a key reference of type T with its order inside a group.
 */
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Views
{
    public interface IGroupKeyRef<out T>
    {
        #region Properties

        T Key { get; }

        int Order { get; }

        #endregion
    }
}
