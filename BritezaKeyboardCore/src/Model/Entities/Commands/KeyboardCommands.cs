namespace Briteza.Keyboard.Core.Model.Entities.Commands
{
    /// <summary>
    ///     Keyboard command class.
    ///     Contains command constants recognized by the
    ///     system when conducting <see cref="Layout.Keys.Command.ICommandKey" />s.
    /// </summary>
    public static class KeyboardCommands
    {
        /// <summary>
        /// Character separator used by all commands.
        /// Subsequent word separator also separates
        /// command name from parameters (if any).
        /// "Navigate.Shift", for example, uses
        /// word separator to separate command name
        /// ("Navigate") from parameter it takes ("Shift").
        /// </summary>
        public static char CommandSeparator => '.';

        /// <summary>
        /// "Navigate" command constant.
        /// </summary>
        public static string Navigate => "Navigate";

        /// <summary>
        /// "PredictionScrolling" command constant.
        /// </summary>
        public static string PredictionScrolling => "PredictionScrolling";

        /// <summary>
        /// "Modifier" command constant.
        /// </summary>
        public static string Modifier => "Modifier";

        /// <summary>
        /// "Function" command constant.
        /// </summary>
        public static string Function => "Function";
    }
}
