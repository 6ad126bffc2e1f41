using System.Collections.Generic;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Views
{
    /// <inheritdoc />
    /// <remarks>Two references are equal when they refer to the same key, whatever their order.</remarks>
    internal class GroupKeyRef<T> : IGroupKeyRef<T>
    {
        public GroupKeyRef(T reference, int order)
        {
            Key = reference;
            Order = order;
        }

        /// <inheritdoc />
        public T Key { get; }

        /// <inheritdoc />
        public int Order { get; }

        public override bool Equals(object obj) =>
            obj is IGroupKeyRef<T> other && EqualityComparer<T>.Default.Equals(Key, other.Key);

        public override int GetHashCode() => Key == null ? 0 : EqualityComparer<T>.Default.GetHashCode(Key);

        public override string ToString() => $"{nameof(Key)}: {Key}, {nameof(Order)}: {Order}";
    }
}
