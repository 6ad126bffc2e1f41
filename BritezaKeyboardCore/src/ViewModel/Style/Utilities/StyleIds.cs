/*
 * String ids for key styles, of the kind that a key's Style value or GetStylePack can use.
 */
namespace Briteza.Keyboard.Core.ViewModel.Style.Utilities
{
    public static class StyleIds
    {
        /// <summary>
        /// Most of these values equal their constant's own name through nameof, so renaming a
        /// constant also changes its id string.
        /// </summary>
        public const string EmojiKey = nameof(EmojiKey);
        public const string MultipleEmojisKey = nameof(MultipleEmojisKey);
        public const string DarkKey = nameof(DarkKey);
        /// <summary>
        /// This value differs from its constant's name, so code must use the constant and not
        /// nameof.
        /// </summary>
        public const string NumberPadKey = "NumpadKey";
        public const string NavigationKey = nameof(NavigationKey);
        public const string InnerPredictionKey = nameof(InnerPredictionKey);
        public const string LeftmostPredictionKey = nameof(LeftmostPredictionKey);
        public const string RightmostPredictionKey = nameof(RightmostPredictionKey);
        /// <summary>
        /// The WithScrolling variants give the outer prediction keys ids that are separate from the
        /// plain outer ids.
        /// </summary>
        public const string LeftmostPredictionKeyWithScrolling = nameof(LeftmostPredictionKeyWithScrolling);
        public const string RightmostPredictionKeyWithScrolling = nameof(RightmostPredictionKeyWithScrolling);
        public const string LeftPredictionScrollingKey = nameof(LeftPredictionScrollingKey);
        public const string RightPredictionScrollingKey = nameof(RightPredictionScrollingKey);
    }
}
