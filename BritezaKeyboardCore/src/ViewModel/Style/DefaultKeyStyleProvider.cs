/*
 * Builds all style packs once in the constructor and hands out the same instances afterwards. Each
 * pack comes from CreatePack with a background, foreground and border color, and several style ids
 * share one pack instance, such as light for the emoji, multiple emoji and number pad keys. The
 * default pack is kept apart from the id table, so GetStylePack never returns it.
 */
using System.Collections.Generic;
using Briteza.Keyboard.Core.ViewModel.Style.StylePacks;
using Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors;
using Briteza.Keyboard.Core.ViewModel.Style.Utilities;

namespace Briteza.Keyboard.Core.ViewModel.Style
{
    /// <summary>
    /// A default style pack, and one for each id in <see cref="StyleIds"/>. Each pack has a style for each
    /// trigger in <see cref="StyleTriggers"/>. An unknown id gives null.
    /// </summary>
    public class DefaultKeyStyleProvider : IKeyStyleProvider<IKeyStyle>
    {
        /// <summary>
        /// Shared by every style built here: a border of one on each side and no extra margin.
        /// </summary>
        private static readonly Thickness Border = new Thickness(1, 1, 1, 1);
        private static readonly KeyMargin NoMargin = new KeyMargin(0, 0, 0, 0);

        private readonly Dictionary<string, IKeyStylePack<IKeyStyle>> _stylePacks;

        public DefaultKeyStyleProvider()
        {
            DefaultStylePack = CreatePack(Colors.AliceBlue, Colors.Tangaroa, Colors.LinkWater);

            var dark = CreatePack(Colors.Fiord, Colors.Snow, Colors.Tangaroa);
            var light = CreatePack(Colors.Snow, Colors.Tangaroa, Colors.LinkWater);
            var prediction = CreatePack(Colors.Snow, Colors.Tangaroa, Colors.Transparent);
            var scrolling = CreatePack(Colors.Nepal, Colors.Snow, Colors.Transparent);

            _stylePacks = new Dictionary<string, IKeyStylePack<IKeyStyle>>
            {
                { StyleIds.EmojiKey, light },
                { StyleIds.MultipleEmojisKey, light },
                { StyleIds.DarkKey, dark },
                { StyleIds.NumberPadKey, light },
                { StyleIds.NavigationKey, dark },
                { StyleIds.InnerPredictionKey, prediction },
                { StyleIds.LeftmostPredictionKey, prediction },
                { StyleIds.RightmostPredictionKey, prediction },
                { StyleIds.LeftmostPredictionKeyWithScrolling, prediction },
                { StyleIds.RightmostPredictionKeyWithScrolling, prediction },
                { StyleIds.LeftPredictionScrollingKey, scrolling },
                { StyleIds.RightPredictionScrollingKey, scrolling },
            };
        }

        public IKeyStylePack<IKeyStyle> DefaultStylePack { get; }

        /// <summary>
        /// The null check comes first because a Dictionary lookup with a null key throws.
        /// </summary>
        public IKeyStylePack<IKeyStyle> GetStylePack(string styleId) =>
            styleId != null && _stylePacks.TryGetValue(styleId, out var stylePack) ? stylePack : null;

        /// <summary>
        /// Trigger styles keep the pack's colors except where each trigger changes them: mouse over
        /// replaces the background, access focus the border, and toggled and pressed set fixed
        /// background and foreground colors while keeping the border. Example: the prediction
        /// pack's pressed style has a Tangaroa background, Snow text and a Transparent border.
        /// </summary>
        private static IKeyStylePack<IKeyStyle> CreatePack(string background, string foreground, string border) =>
            new KeyStylePack<IKeyStyle>(
                Style(background, foreground, border),
                new Dictionary<IStyleSelector, IKeyStyle>
                {
                    { new StyleSelector(StyleTriggers.MouseOver), Style(Colors.LinkWater, foreground, border) },
                    { new StyleSelector(StyleTriggers.AccessFocused), Style(background, foreground, Colors.Fiord) },
                    { new StyleSelector(StyleTriggers.Toggled), Style(Colors.Nepal, Colors.Snow, border) },
                    { new StyleSelector(StyleTriggers.Pressed), Style(Colors.Tangaroa, Colors.Snow, border) },
                });

        /// <summary>
        /// The icon takes the foreground color, and the font size multiplier is left null.
        /// </summary>
        private static IKeyStyle Style(string background, string foreground, string border) =>
            new KeyStyle(background, foreground, border, foreground, null, Border, NoMargin);
    }
}
