/*
 * Hands out style packs by style id and also exposes a default pack.
 */
using Briteza.Keyboard.Core.ViewModel.Style.StylePacks;

namespace Briteza.Keyboard.Core.ViewModel.Style
{
    public interface IKeyStyleProvider<T> where T : IKeyStyle
    {
        IKeyStylePack<T> DefaultStylePack { get; }

        IKeyStylePack<T> GetStylePack(string styleId);
    }
}
