/*
 * Extends a key with an optional map from modifier combinations to strings and renders that map in
 * its text form. Both constructors store the map as passed, with no null check, so Modifiers may
 * be null.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <inheritdoc cref="IModifiableKey" />
    internal class ModifiableKey : Key, IModifiableKey
    {
        /// <inheritdoc />
        internal ModifiableKey(
            string id,
            string label,
            string icon,
            string style,
            IReadOnlyDictionary<Modifiers, string> modifiers)
            : base(id, label, icon, style)
        {
            this.Modifiers = modifiers;
        }

        /// <inheritdoc />
        internal ModifiableKey(
            IKey key,
            IReadOnlyDictionary<Modifiers, string> modifiers)
            : base(key.Id, key.Label, key.Icon, key.Style)
        {
            this.Modifiers = modifiers;
        }

        #region Implementation of IModifiableKey

        /// <inheritdoc />
        public IReadOnlyDictionary<Modifiers, string> Modifiers { get; }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString()
        {
            var sb = new StringBuilder();

            // Subclasses find the "Modifiers" text with IndexOf and insert their own field before
            // it, so this label must stay in the output.
            sb.Append(base.ToString()).Append(", Modifiers: ");

            if ((this.Modifiers != null) && this.Modifiers.Any())
            {
                sb.Append("[ ");

                foreach (var entry in this.Modifiers)
                {
                    sb.Append($"{entry.Key} -> {entry.Value}, ");
                }

                // Drops the trailing ", " left by the last entry, so entries M1 -> a and M2 -> b
                // read "[ M1 -> a, M2 -> b ]".
                sb.Remove(sb.Length - 2, 2);

                sb.Append(" ]");
            }
            else
            {
                sb.Append("{none}");
            }

            return sb.ToString();
        }

        #endregion
    }
}
