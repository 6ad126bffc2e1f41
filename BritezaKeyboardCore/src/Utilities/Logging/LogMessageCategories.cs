/*
 * Defines the category tags for log messages as string constants, each equal to its own name
 * through nameof, so renaming a constant also changes the tag text it produces.
 */
namespace Briteza.Keyboard.Core.Utilities.Logging
{
    /// <summary>
    /// The categories that log messages are tagged with.
    /// </summary>
    internal static class LogMessageCategories
    {
        public const string None = nameof(None);
        public const string Layout = nameof(Layout);
        public const string View = nameof(View);
        public const string Key = nameof(Key);
        public const string Modifiers = nameof(Modifiers);
        public const string Toggles = nameof(Toggles);
        public const string Prediction = nameof(Prediction);
        public const string Font = nameof(Font);
        public const string Spacing = nameof(Spacing);
    }
}
