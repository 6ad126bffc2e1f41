/*
 * Contract for checking an ILayout; Validate gives back no result value.
 */
using Briteza.Keyboard.Core.Model.Entities.Layout;

namespace Briteza.Keyboard.Core.Model.LayoutLoading.Validation
{
    internal interface ILayoutValidator
    {
        #region Methods

        void Validate(ILayout layout);

        #endregion
    }
}
