/*
 * Contract for a disposable handler that can be switched on or off and reacts to the down, up and
 * activation of one kind of key.
 */
using System;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers
{
    internal interface IKeyHandler<in T> : IDisposable where T : IKey
    {
        bool IsEnabled { get; set; }

        void OnKeyDown(T key);
        void OnKeyUp(T key);
        void OnKeyActivated(T key);
    }
}
