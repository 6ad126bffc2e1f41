/*
 * Contract for building the view model that displays one layout key element, given the element's
 * key, grid placement and style id.
 */
using Briteza.Keyboard.Core.Model.Entities.Layout.Elements;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.ViewModel.KeyViewModels;

namespace Briteza.Keyboard.Core
{
    public interface IKeyViewModelFactory
    {
        #region Methods

        IKeyViewModel Create(IKeyElement<IKey> keyElement);

        #endregion
    }
}
