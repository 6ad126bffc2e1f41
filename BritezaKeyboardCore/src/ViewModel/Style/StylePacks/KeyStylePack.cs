/*
 * Pairs a default style with styles keyed by selector, storing both as given; the dictionary
 * reference itself is kept, so later changes to it show through the pack.
 */
using System.Collections.Generic;
using Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors;

namespace Briteza.Keyboard.Core.ViewModel.Style.StylePacks
{
    /// <inheritdoc />
    public class KeyStylePack<T> : IKeyStylePack<T> where T : IKeyStyle
    {
        public KeyStylePack(T defaultStyle, IReadOnlyDictionary<IStyleSelector, T> styles)
        {
            DefaultStyle = defaultStyle;
            Styles = styles;
        }

        public T DefaultStyle { get; }

        public IReadOnlyDictionary<IStyleSelector, T> Styles { get; }
    }
}
