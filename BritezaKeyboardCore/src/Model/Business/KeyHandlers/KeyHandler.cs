/*
 * Base for handlers that react to one kind of key. It subscribes to the dispatcher's KeyDown,
 * KeyUp and KeyActivated events, keeps only keys that are a T, and passes them to virtual methods
 * that subclasses override. Whether it is subscribed follows IsEnabled, and the constructor sets
 * that to true, so a new handler listens at once. Disposing with managed cleanup removes the
 * subscriptions.
 */
using System;
using JetBrains.Annotations;
using Briteza.Common.Utils;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers
{
    internal abstract class KeyHandler<T> : DisposableBase, IKeyHandler<T> where T : IKey
    {
        [NotNull] private readonly IKeyEventDispatcher _keyEventDispatcher;
        private bool _isEnabled;

        internal KeyHandler([NotNull] IKeyEventDispatcher keyEventDispatcher)
        {
            _keyEventDispatcher = keyEventDispatcher;
            // _isEnabled starts false, so this assignment passes the change check in the setter
            // and performs the first Hook.
            IsEnabled = true;
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;

                    // Unhooking before hooking means that enabling again does not add the same
                    // handlers a second time.
                    Unhook();
                    if (_isEnabled)
                    {
                        Hook();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses override only the events they need.
        /// </summary>
        public virtual void OnKeyDown(T key)
        {
        }

        public virtual void OnKeyUp(T key)
        { 
        }

        public virtual void OnKeyActivated(T key)
        {
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            if (disposeManaged && _keyEventDispatcher != null)
            {
                Unhook();
            }
        }

        private void Hook()
        {
            _keyEventDispatcher.KeyDown += KeyEventDispatcherOnKeyDown;
            _keyEventDispatcher.KeyUp += KeyEventDispatcherOnKeyUp;
            _keyEventDispatcher.KeyActivated += KeyEventDispatcherOnKeyActivated;
        }

        private void Unhook()
        {
            _keyEventDispatcher.KeyDown -= KeyEventDispatcherOnKeyDown;
            _keyEventDispatcher.KeyUp -= KeyEventDispatcherOnKeyUp;
            _keyEventDispatcher.KeyActivated -= KeyEventDispatcherOnKeyActivated;
        }

        private void KeyEventDispatcherOnKeyDown(object? sender, Utilities.EventArgs.ValueEventArgs<IKey> args)
        {
            // Keys that are not a T are ignored, so each handler only sees its own kind of key.
            if (args.Value is T key)
            {
                OnKeyDown(key);
            }
        }

        private void KeyEventDispatcherOnKeyUp(object? sender, Utilities.EventArgs.ValueEventArgs<IKey> args)
        {
            if (args.Value is T key)
            {
                OnKeyUp(key);
            }
        }

        private void KeyEventDispatcherOnKeyActivated(object? sender, Utilities.EventArgs.ValueEventArgs<IKey> args)
        {
            if (args.Value is T key)
            {
                OnKeyActivated(key);
            }
        }
    }
}
