/*
 * A layout's language, given as a display name and a code.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout
{
    internal interface ILayoutLanguage
    {
        #region Properties

        string Name { get; }

        string Code { get; }

        #endregion
    }
}
