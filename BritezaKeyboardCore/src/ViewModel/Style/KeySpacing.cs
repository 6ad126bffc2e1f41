namespace Briteza.Keyboard.Core.ViewModel.Style
{
    /// <summary>
    /// The space between keys, across and down.
    /// </summary>
    public class KeySpacing
    {
        public KeySpacing(double horizontal, double vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        public double Horizontal { get; }

        public double Vertical { get; }

        public override string ToString() => $"{Horizontal}, {Vertical}";
    }
}
