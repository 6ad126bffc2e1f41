/*
 * Builds the Previous and Next prediction-scrolling command strings from the KeyboardCommands
 * prefix, the separator and the property name, rebuilding them on every read.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Commands
{
    internal static class PredictionScrollingCommands
    {
        internal static string Previous => KeyboardCommands.PredictionScrolling + KeyboardCommands.CommandSeparator + nameof(Previous);

        internal static string Next => KeyboardCommands.PredictionScrolling + KeyboardCommands.CommandSeparator + nameof(Next);
    }
}
