/*
 * Direction of a prediction scrolling key; None is the zero and default value.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    public enum PredictionScrolling
    {
        None,
        Previous,
        Next
    }
}
