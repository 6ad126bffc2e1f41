namespace Briteza.Keyboard.Core.Model.Entities.Commands
{
    /// <summary>
    /// <see cref="KeyboardCommands.Function" /> commands.
    /// </summary>
    internal static class FunctionCommands
    {
        /// <summary>
        /// "Function.Backspace" command constant.
        /// </summary>
        internal static string Backspace => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Backspace";

        /// <summary>
        /// "Function.Delete" command constant.
        /// </summary>
        internal static string Delete => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Delete";

        /// <summary>
        /// "Function.End" command constant.
        /// </summary>
        internal static string End => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "End";

        /// <summary>
        /// "Function.Enter" command constant.
        /// </summary>
        internal static string Enter => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Enter";

        /// <summary>
        /// "Function.Escape" command constant.
        /// </summary>
        internal static string Escape => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Escape";

        /// <summary>
        /// "Function.Home" command constant.
        /// </summary>
        internal static string Home => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Home";

        /// <summary>
        /// "Function.Insert" command constant.
        /// </summary>
        internal static string Insert => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Insert";

        /// <summary>
        /// "Function.PrintScreen" command constant.
        /// </summary>
        internal static string PrintScreen => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "PrintScreen";

        /// <summary>
        /// "Function.NumLock" command constant.
        /// </summary>
        internal static string NumLock => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "NumLock";

        /// <summary>
        /// "Function.ScrollLock" command constant.
        /// </summary>
        internal static string ScrollLock => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "ScrollLock";

        /// <summary>
        /// "Function.Space" command constant.
        /// </summary>
        internal static string Space => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Space";

        /// <summary>
        /// "Function.Tab" command constant.
        /// </summary>
        internal static string Tab => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "Tab";

        /// <summary>
        /// "Function.PageUp" command constant.
        /// </summary>
        internal static string PageUp => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "PageUp";

        /// <summary>
        /// "Function.PageDown" command constant.
        /// </summary>
        internal static string PageDown => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "PageDown";

        /// <summary>
        /// "Function.ArrowUp" command constant.
        /// </summary>
        internal static string ArrowUp => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "ArrowUp";

        /// <summary>
        /// "Function.ArrowRight" command constant.
        /// </summary>
        internal static string ArrowRight => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "ArrowRight";

        /// <summary>
        /// "Function.ArrowDown" command constant.
        /// </summary>
        internal static string ArrowDown => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "ArrowDown";

        /// <summary>
        /// "Function.ArrowLeft" command constant.
        /// </summary>
        internal static string ArrowLeft => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "ArrowLeft";

        /// <summary>
        /// "Function.F1" command constant.
        /// </summary>
        internal static string F1 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F1";

        /// <summary>
        /// "Function.F2" command constant.
        /// </summary>
        internal static string F2 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F2";

        /// <summary>
        /// "Function.F3" command constant.
        /// </summary>
        internal static string F3 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F3";

        /// <summary>
        /// "Function.F4" command constant.
        /// </summary>
        internal static string F4 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F4";

        /// <summary>
        /// "Function.F5" command constant.
        /// </summary>
        internal static string F5 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F5";

        /// <summary>
        /// "Function.F6" command constant.
        /// </summary>
        internal static string F6 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F6";

        /// <summary>
        /// "Function.F7" command constant.
        /// </summary>
        internal static string F7 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F7";

        /// <summary>
        /// "Function.F8" command constant.
        /// </summary>
        internal static string F8 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F8";

        /// <summary>
        /// "Function.F9" command constant.
        /// </summary>
        internal static string F9 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F9";

        /// <summary>
        /// "Function.F10" command constant.
        /// </summary>
        internal static string F10 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F10";

        /// <summary>
        /// "Function.F11" command constant.
        /// </summary>
        internal static string F11 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F11";

        /// <summary>
        /// "Function.F12" command constant.
        /// </summary>
        internal static string F12 => KeyboardCommands.Function + KeyboardCommands.CommandSeparator + "F12";
    }
}
