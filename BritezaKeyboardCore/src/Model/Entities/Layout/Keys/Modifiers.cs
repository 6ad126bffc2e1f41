using System;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    /// <summary>
    /// These are bit flags, so they combine, for example Ctrl | Shift == 9.
    /// </summary>
    [Flags]
    public enum Modifiers : byte
    {
        /// <summary>
        /// Indicates that no modifier is active
        /// </summary>
        None = 0,

        Ctrl = 1,
        Alt = 2,
        AltGr = 4,
        Shift = 8,
        CapsLock = 16,
        Fn = 32,

        /// <summary>
        /// Every modifier above
        /// </summary>
        All = Ctrl | Alt | AltGr | Shift | CapsLock | Fn
    }
}
