/*
 * Contract for passing a key to subscribers through one of three events, chosen by a KeyEvent
 * value.
 */
using System;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Utilities.EventArgs;

namespace Briteza.Keyboard.Core.Model.Business.KeyDispatcher
{
    internal interface IKeyEventDispatcher
    {
        #region Events

        event EventHandler<ValueEventArgs<IKey>> KeyDown;
        event EventHandler<ValueEventArgs<IKey>> KeyUp;
        event EventHandler<ValueEventArgs<IKey>> KeyActivated;

        #endregion

        #region Methods

        /// <summary>
        /// Implementations pick which event to raise from keyEvent.
        /// </summary>
        void Send(IKey key, KeyEvent keyEvent);

        #endregion
    }
}
