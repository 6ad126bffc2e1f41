/*
 * Holds the target name that NavigationKeyHandler compares, ignoring case, to decide on going
 * back.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Commands
{
    internal static class NavigationCommands
    {
        internal static string Back => nameof(Back);
    }
}
