/*
 * Contract for a handler that keeps an on or off value per toggle key in a dictionary, with
 * Initialize taking the keys and Toggle setting one key's value.
 */
using System;
using System.Collections.Generic;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.Toggle
{
    internal interface IToggleKeyHandler : IKeyHandler<IToggleKey>, IDisposable
    {
        event EventHandler<ToggleKeyStateChangedEventArgs> StateChanged;

        IDictionary<IToggleKey, bool> State { get; }

        void Initialize(IEnumerable<IToggleKey> toggleKeys);

        void Toggle(IToggleKey toggleKey, bool on);
    }
}
