/*
 * Lists non-text keyboard functions such as editing, lock, arrow and F1 to F12 keys; None is the
 * first member, so it is the default value 0.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    public enum Function
    {
        None,
        Backspace,
        Delete,
        End,
        Enter,
        Escape,
        Home,
        Insert,
        PrintScreen,
        NumLock,
        ScrollLock,
        Space,
        Tab,
        PageUp,
        PageDown,
        ArrowUp,
        ArrowRight,
        ArrowDown,
        ArrowLeft,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12,
    }
}
