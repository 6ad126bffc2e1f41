namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command
{
    using System;
    using System.Collections.Generic;

    /// <inheritdoc cref="ICommandKey" />
    /// <inheritdoc cref="IToggleKey" />
    internal class CommandKey : ModifiableKey, ICommandKey, IToggleKey
    {
        /// <param name="id">
        ///     <see cref="IKey" /> id.
        /// </param>
        /// <param name="label">
        ///     <see cref="IKey" /> label.
        /// </param>
        /// <param name="command">
        ///     <see cref="ICommandKey" /> command.
        /// </param>
        /// <param name="icon">
        ///     <see cref="IKey" /> icon.
        /// </param>
        /// <param name="style">
        ///     <see cref="IKey" /> style.
        /// </param>
        /// <param name="toggles">
        ///     <see cref="IToggleKey" /> toggles.
        /// </param>
        /// <param name="modifiers">
        ///     <see cref="IModifiableKey" /> modifiers.
        /// </param>
        internal CommandKey(
            string id,
            string label,
            string command,
            string icon,
            string style,
            bool toggles,
            IReadOnlyDictionary<Modifiers, string> modifiers)
            : base(id, label, icon, style, modifiers)
        {
            // Command is required. The toggles flag and the modifiers map are not checked.
            if (String.IsNullOrWhiteSpace(command))
            {
                throw new ArgumentException("Invalid key command!", nameof(command));
            }

            this.Toggles = toggles;
            this.Command = command;
        }

        /// <inheritdoc />
        internal CommandKey(
            IKey key,
            string command,
            bool toggles,
            IReadOnlyDictionary<Modifiers, string> modifiers)
            : this(key.Id, key.Label, command, key.Icon, key.Style, toggles, modifiers)
        {
        }

        #region Implementation of ICommandKey

        /// <inheritdoc />
        public bool Toggles { get; }

        /// <inheritdoc />
        public string Command { get; }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString()
        {
            var modString = base.ToString();

            // This uses the same splice as TextKey: the command goes in front of the first
            // case-insensitive "Modifiers" in the base string.
            return modString.Insert(modString.IndexOf("Modifiers", StringComparison.OrdinalIgnoreCase), "Command: " + this.Command + ", ");
        }

        #endregion
    }
}
