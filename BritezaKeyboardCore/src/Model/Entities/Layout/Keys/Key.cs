namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    using System;

    /// <inheritdoc />
    internal class Key : IKey
    {
        /// <param name="id">
        ///     <see cref="IKey" /> id.
        /// </param>
        /// <param name="label">
        ///     <see cref="IKey" /> label.
        /// </param>
        /// <param name="icon">
        ///     <see cref="IKey" /> icon.
        /// </param>
        /// <param name="style">
        ///     <see cref="IKey" /> style.
        /// </param>
        internal Key(string id, string label, string icon, string style)
        {
            // Only the identifier is required. Label, icon and style may each be null.
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Invalid key identifier!", nameof(id));
            }

            this.Id = id;
            this.Label = label;
            this.Icon = icon;
            this.Style = style;
        }

        #region Implementation of IKey

        /// <inheritdoc />
        public string Id { get; }

        /// <inheritdoc />
        public string Label { get; protected set; }

        /// <inheritdoc />
        public string Icon { get; }

        /// <inheritdoc />
        public string Style { get; }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString() => $"Id: {this.Id}, Label: {this.Label}, Icon: {this.Icon}, {nameof(Key)}.{nameof(this.Style)}: {this.Style}";

        #endregion
    }
}
