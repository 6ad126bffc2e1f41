namespace Briteza.Keyboard.Core.Model.Entities.Layout.Views
{
    using System.Collections.Generic;

    /// <inheritdoc />
    internal class Group<T> : IGroup<T>
    {
        /// <param name="name">
        ///     <see cref="IGroup{T}" /> name.
        /// </param>
        /// <param name="order">
        ///     <see cref="IGroup{T}" /> order.
        /// </param>
        /// <param name="keys">
        ///     <see cref="IGroup{T}" /> key references.
        /// </param>
        /// <param name="subgroups">
        ///     <see cref="IGroup{T}" /> subgroups.
        /// </param>
        public Group(string name, int order, IEnumerable<IGroupKeyRef<T>> keys, IEnumerable<IGroup<T>> subgroups)
        {
            this.Name = name;
            this.Order = order;
            // Null key lists and null subgroup lists become empty lists, so callers can enumerate
            // them without a null check. Name and order are not validated.
            this.Keys = keys ?? new List<IGroupKeyRef<T>>();
            this.Subgroups = subgroups ?? new List<IGroup<T>>();
        }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public int Order { get; }

        /// <inheritdoc />
        public IEnumerable<IGroupKeyRef<T>> Keys { get; }

        /// <inheritdoc />
        public IEnumerable<IGroup<T>> Subgroups { get; }
    }
}
