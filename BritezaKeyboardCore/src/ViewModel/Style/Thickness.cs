namespace Briteza.Keyboard.Core.ViewModel.Style
{
    /// <summary>
    /// The width of a key's border on each side.
    /// </summary>
    public class Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }
}
