/*
 * Named color constants as #-prefixed hex strings; Transparent has eight hex digits and the others
 * have six.
 */
namespace Briteza.Keyboard.Core.ViewModel.Style.Utilities
{
    public static class Colors
    {
        public const string Transparent = "#00000000";

        public const string Tangaroa = "#202e39";

        public const string LinkWater = "#c6d6e3";

        public const string AliceBlue = "#ebf2f7";

        public const string Fiord = "#4c6171";

        public const string Nepal = "#92ABBF";

        public const string Snow = "#fafafa";
    }
}
