/*
 * Supplies default key view models by wrapping each given key element in a new KeyViewModel, one
 * per call.
 */
using Briteza.Keyboard.Core.Model.Entities.Layout.Elements;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.ViewModel.KeyViewModels;

namespace Briteza.Keyboard.Core
{
    public class DefaultKeyViewModelFactory : IKeyViewModelFactory
    {
        public IKeyViewModel Create(IKeyElement<IKey> keyElement)
        {
            return new KeyViewModel(keyElement);
        }
    }
}
