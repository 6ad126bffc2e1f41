/*
 * Keeps an on/off value for each toggle key in the keyboard model's ToggleKeyStates dictionary and
 * reports each change through StateChanged. Initialize has to run first: it clears the dictionary
 * and registers each given key as off. Activation only flips keys that are registered and have
 * Toggles set, while the public Toggle sets a value directly.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Utilities.EventArgs;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.Toggle
{
    internal class ToggleKeyHandler : KeyHandler<IToggleKey>, IToggleKeyHandler
    {
        private readonly ILog _logger;
        private readonly IKeyboardModel _keyboardModel;

        public ToggleKeyHandler([NotNull] ILog logger, [NotNull] IKeyboardModel keyboardModel, [NotNull] IKeyEventDispatcher keyEventDispatcher)
            : base(keyEventDispatcher)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _keyboardModel = keyboardModel ?? throw new ArgumentNullException(nameof(keyboardModel));
            
            _logger.TraceMethod(LogMessageCategories.Toggles, new Arguments(nameof(logger), logger, nameof(keyboardModel), keyboardModel, nameof(keyEventDispatcher), keyEventDispatcher));
        }

        public event EventHandler<ToggleKeyStateChangedEventArgs>? StateChanged;

        public IDictionary<IToggleKey, bool> State => _keyboardModel.ToggleKeyStates;

        public override void OnKeyActivated(IToggleKey key)
        {
            _logger.TraceMethod(LogMessageCategories.Toggles, new Arguments(nameof(key), key));

            // Unregistered keys are skipped here because the dictionary reads in Toggle would
            // throw KeyNotFoundException for them.
            if (key == null || !key.Toggles || !State.ContainsKey(key))
            {
                return;
            }

            Toggle(key);
        }

        public void Initialize(IEnumerable<IToggleKey> toggleKeys)
        {
            _logger.TraceMethod(LogMessageCategories.Toggles, new Arguments(nameof(toggleKeys), toggleKeys));

            // Clearing first drops keys from any earlier call; Add throws on a duplicate key in
            // the sequence, leaving the keys added before it in place.
            State.Clear();
            foreach (var toggleKey in toggleKeys)
            {
                State.Add(toggleKey, false);
                _logger.PrefixedMethodDebug(LogMessageCategories.Toggles, $"Added toggle key {toggleKey}.");
            }
        }

        public void Toggle(IToggleKey toggleKey, bool on)
        {
            _logger.TraceMethod(LogMessageCategories.Toggles, new Arguments(nameof(toggleKey), toggleKey));

            // Requires toggleKey to be registered, which is not checked here. The event fires even
            // when on equals the old value; for example, setting a key that is already on to true
            // reports true to true.
            var oldValue = State[toggleKey];
            State[toggleKey] = on;

            StateChanged?.Invoke(this, new ToggleKeyStateChangedEventArgs(toggleKey, oldValue, State[toggleKey]));
        }

        private void Toggle(IToggleKey toggleKey)
        {
            Toggle(toggleKey, !State[toggleKey]);
        }
    }

    /// <summary>
    /// Event data that pairs the toggled key with its old and new values.
    /// </summary>
    internal class ToggleKeyStateChangedEventArgs : ValueChangedEventArgs<bool>
    {
        public ToggleKeyStateChangedEventArgs(IToggleKey toggleKey, bool oldValue, bool newValue)
            : base(oldValue, newValue)
        {
            ToggleKey = toggleKey;
        }

        public IToggleKey ToggleKey { get; }
    }
}
