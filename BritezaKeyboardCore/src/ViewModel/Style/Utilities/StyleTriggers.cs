namespace Briteza.Keyboard.Core.ViewModel.Style.Utilities
{
    /// <summary>
    /// The trigger names that style selectors match. SetTriggerState turns them on and off.
    /// </summary>
    public static class StyleTriggers
    {
        /// <summary>
        /// Event is raised when the mouse is over the key
        /// </summary>
        public const string MouseOver = nameof(MouseOver);

        /// <summary>
        /// Event is raised when the key is pressed
        /// </summary>
        public const string Pressed = nameof(Pressed);

        /// <summary>
        /// Event is raised when the key is toggled
        /// </summary>
        public const string Toggled = nameof(Toggled);

        /// <summary>
        /// Event is raised when the key is focused
        /// </summary>
        public const string AccessFocused = nameof(AccessFocused);
    }
}
