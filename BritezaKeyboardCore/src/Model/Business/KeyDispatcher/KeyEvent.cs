/*
 * Names the three key events that a dispatcher can relay.
 */
namespace Briteza.Keyboard.Core.Model.Business.KeyDispatcher
{
    internal enum KeyEvent
    {
        Activated = 0,
        Down,
        Up
    }
}
