namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Text
{
    using System;
    using System.Collections.Generic;

    /// <inheritdoc cref="ITextKey" />
    internal class TextKey : ModifiableKey, ITextKey
    {
        /// <param name="id">
        ///     <see cref="IKey" /> id.
        /// </param>
        /// <param name="label">
        ///     <see cref="IKey" /> label.
        /// </param>
        /// <param name="text">
        ///     <see cref="ITextKey" /> text.
        /// </param>
        /// <param name="icon">
        ///     <see cref="IKey" /> icon.
        /// </param>
        /// <param name="style">
        ///     <see cref="IKey" /> style.
        /// </param>
        /// <param name="modifiers">
        ///     <see cref="IModifiableKey" /> modifiers.
        /// </param>
        internal TextKey(
            string id,
            string label,
            string text,
            string icon,
            string style,
            IReadOnlyDictionary<Modifiers, string> modifiers)
            : base(id, label, icon, style, modifiers)
        {
            // Text is validated after the base constructor has already checked the identifier, so
            // a bad identifier is reported first.
            if (String.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Invalid key text!", nameof(text));
            }

            this.Text = text;
        }

        /// <inheritdoc />
        internal TextKey(
            IKey key,
            string text,
            IReadOnlyDictionary<Modifiers, string> modifiers)
            : this(key.Id, key.Label, text, key.Icon, key.Style, modifiers)
        {
        }

        #region Implementation of ITextKey

        /// <inheritdoc />
        public string Text { get; }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString()
        {
            var modString = base.ToString();

            // The text is spliced in just before "Modifiers" in the base string. IndexOf finds the
            // first occurrence, case-insensitively, so a label, icon or style containing that word
            // moves the insertion point into it. If no occurrence were found, the index would be
            // -1 and Insert would throw.
            return modString.Insert(modString.IndexOf("Modifiers", StringComparison.OrdinalIgnoreCase), "Text: " + this.Text + ", ");
        }

        #endregion
    }
}
