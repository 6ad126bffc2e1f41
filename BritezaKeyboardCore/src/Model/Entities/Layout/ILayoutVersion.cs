/*
 * A layout's version, held as a single floating-point number.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout
{
    internal interface ILayoutVersion
    {
        #region Properties

        double Number { get; }

        #endregion
    }
}
