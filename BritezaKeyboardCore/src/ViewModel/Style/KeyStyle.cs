/*
 * Holds one immutable set of key appearance values: colors as strings, an optional font size
 * multiplier, border thickness and margin. The constructor stores each argument as given, without
 * checks, so nulls pass straight through to readers.
 */
namespace Briteza.Keyboard.Core.ViewModel.Style
{
    /// <inheritdoc />
    public class KeyStyle : IKeyStyle
    {
        public KeyStyle(
            string backgroundColor,
            string foregroundColor,
            string borderColor,
            string iconColor,
            double? fontSizeMultiplier,
            Thickness borderThickness,
            KeyMargin margin)
        {
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;
            BorderColor = borderColor;
            IconColor = iconColor;
            FontSizeMultiplier = fontSizeMultiplier;
            BorderThickness = borderThickness;
            Margin = margin;
        }

        public string BackgroundColor { get; }
        public string ForegroundColor { get; }
        public string BorderColor { get; }
        public string IconColor { get; }
        /// <summary>
        /// Null where no multiplier is set, as in every style DefaultKeyStyleProvider builds.
        /// </summary>
        public double? FontSizeMultiplier { get; }
        public Thickness BorderThickness { get; }
        public KeyMargin Margin { get; }
    }
}
