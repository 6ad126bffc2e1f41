/*
 * Visual settings for a key: colors as strings like those in Colors, an optional font size
 * multiplier, a border thickness and a margin.
 */
using System.Runtime.CompilerServices;

namespace Briteza.Keyboard.Core.ViewModel.Style
{
    public interface IKeyStyle
    {
        string BackgroundColor { get; }
        string ForegroundColor { get; }
        string BorderColor { get; }

        string IconColor { get; }
        double? FontSizeMultiplier { get; }

        Thickness BorderThickness { get; }
        KeyMargin Margin { get; }
    }
}
