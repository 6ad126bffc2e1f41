/*
 * Builds the command strings for the six modifiers by joining KeyboardCommands.Modifier, the
 * command separator and the property's own name, rebuilding the string on every read.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Commands
{
    internal static class ModifierCommands
    {
        /// <summary>
        /// nameof gives the literal member name, so renaming a property changes the command text it
        /// produces.
        /// </summary>
        internal static string Ctrl => KeyboardCommands.Modifier + KeyboardCommands.CommandSeparator + nameof(Ctrl);

        internal static string Alt => KeyboardCommands.Modifier + KeyboardCommands.CommandSeparator + nameof(Alt);

        internal static string AltGr => KeyboardCommands.Modifier + KeyboardCommands.CommandSeparator + nameof(AltGr);

        internal static string Shift => KeyboardCommands.Modifier + KeyboardCommands.CommandSeparator + nameof(Shift);

        internal static string CapsLock => KeyboardCommands.Modifier + KeyboardCommands.CommandSeparator + nameof(CapsLock);

        internal static string Fn => KeyboardCommands.Modifier + KeyboardCommands.CommandSeparator + nameof(Fn);
    }
}
