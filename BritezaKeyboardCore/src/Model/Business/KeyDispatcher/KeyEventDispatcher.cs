/*
 * Relays a key to subscribers by raising the event that matches a KeyEvent value, and traces each
 * call through the logger. It holds no key state of its own: each Send call raises at most one
 * event, and subscribers of KeyDown, KeyUp or KeyActivated get the same key wrapped in a new
 * ValueEventArgs.
 */
using System;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Utilities.EventArgs;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;

namespace Briteza.Keyboard.Core.Model.Business.KeyDispatcher
{
    internal class KeyEventDispatcher : IKeyEventDispatcher
    {
        #region Fields

        private readonly ILog _logger;

        #endregion

        #region Constructor

        public KeyEventDispatcher(ILog logger)
        {
            // A null logger is rejected here, so the trace calls below never need to check it.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger), "The logger must not be null!");

            _logger.TraceMethod(LogMessageCategories.Key, new Arguments(nameof(logger), logger));
        }

        #endregion

        #region IKeyEventDispatcher implementation

        #region Events

        public event EventHandler<ValueEventArgs<IKey>> KeyDown;
        public event EventHandler<ValueEventArgs<IKey>> KeyUp;
        public event EventHandler<ValueEventArgs<IKey>> KeyActivated;

        #endregion

        #region Methods

        public void Send(IKey key, KeyEvent keyEvent)
        {
            _logger.TraceMethod(LogMessageCategories.Key, new Arguments(nameof(key), key, nameof(keyEvent), keyEvent));

            // A value outside the three enum members raises no event, and with no subscribers the
            // null-conditional call does nothing.
            if (keyEvent == KeyEvent.Down)
            {
                KeyDown?.Invoke(this, new ValueEventArgs<IKey>(key));
            }
            else if (keyEvent == KeyEvent.Up)
            {
                KeyUp?.Invoke(this, new ValueEventArgs<IKey>(key));
            }
            else if (keyEvent == KeyEvent.Activated)
            {
                KeyActivated?.Invoke(this, new ValueEventArgs<IKey>(key));
            }
        }

        #endregion

        #endregion
    }
}
