namespace Briteza.Keyboard.Core.ViewModel.Style
{
    /// <summary>
    /// The space around a key on each side, added to the base key spacing.
    /// </summary>
    public class KeyMargin : Thickness
    {
        public KeyMargin(double left, double top, double right, double bottom) : base(left, top, right, bottom)
        {
        }
    }
}
