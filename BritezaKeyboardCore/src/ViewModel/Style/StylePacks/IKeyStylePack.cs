/*
 * Groups one default style with further styles, each keyed by a selector.
 */
using System.Collections.Generic;
using Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors;

namespace Briteza.Keyboard.Core.ViewModel.Style.StylePacks
{
    public interface IKeyStylePack<T> where T : IKeyStyle
    {
        T DefaultStyle { get; }

        IReadOnlyDictionary<IStyleSelector, T> Styles { get; }
    }
}
