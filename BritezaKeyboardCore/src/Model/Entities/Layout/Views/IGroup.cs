/*
 * A named, ordered group of key references that can hold further subgroups, so groups form a tree
 * of any depth.
 */
using System.Collections.Generic;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Views
{
    public interface IGroup<out T>
    {
        #region Properties

        string Name { get; }

        int Order { get; }

        IEnumerable<IGroupKeyRef<T>> Keys { get; }

        IEnumerable<IGroup<T>> Subgroups { get; }

        #endregion
    }
}
