/*
 * Builds a fully wired keyboard view model from a logger plus an optional key view model factory
 * and style provider. It creates one navigator, one keyboard model and one key event dispatcher,
 * then hands these shared instances to the four key handlers, so they all act on the same model
 * and dispatcher. Everything is then passed into the view model.
 */
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.Modifier;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.Navigation;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.PredictionScrolling;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.Toggle;
using Briteza.Keyboard.Core.Model.Business.Navigation;
using Briteza.Keyboard.Core.ViewModel;
using Briteza.Keyboard.Core.ViewModel.Style;


namespace Briteza.Keyboard.Core
{
    public static class KeyboardFactory
    {
        public static IKeyboardViewModel Create(ILog logger, IKeyViewModelFactory keyViewModelFactory = null, IKeyStyleProvider<IKeyStyle> keyStyleProvider = null)
        {
            // These three objects must exist before the handlers, since each handler constructor
            // takes some of them.
            Navigator navigator = new Navigator(logger);
            KeyboardModel keyboardModel = new KeyboardModel(logger);
            KeyEventDispatcher keyDispatcher = new KeyEventDispatcher(logger);

            ToggleKeyHandler toggleKeyHandler = new ToggleKeyHandler(logger, keyboardModel, keyDispatcher);
            ModifierKeyHandler modifierKeyHandler = new ModifierKeyHandler(logger, keyboardModel, keyDispatcher);
            NavigationKeyHandler navigationKeyHandler = new NavigationKeyHandler(logger, navigator, keyDispatcher);
            PredictionScrollingKeyHandler predictionScrollingKeyHandler = new PredictionScrollingKeyHandler(logger, keyDispatcher);

            // Null arguments fall back to the default factory and style provider, so callers may
            // pass only a logger.
            return new KeyboardViewModel(
                logger,
                navigator,
                keyboardModel,
                keyViewModelFactory ?? new DefaultKeyViewModelFactory(),
                keyStyleProvider ?? new DefaultKeyStyleProvider(),
                keyDispatcher,
                toggleKeyHandler,
                modifierKeyHandler,
                navigationKeyHandler,
                predictionScrollingKeyHandler
                );
        }
    }
}
