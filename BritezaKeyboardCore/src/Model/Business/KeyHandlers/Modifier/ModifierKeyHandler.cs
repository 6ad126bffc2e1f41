/*
 * Tracks Ctrl, Alt, AltGr, Shift, CapsLock and Fn through the ModifierState held by the keyboard
 * model, keeping no modifier state of its own. Activating a command key that maps to a modifier
 * flips that modifier. ReleaseModifiers clears the requested modifiers that are currently on. Both
 * paths report through ModifierStateChanged, passing the state read from the model.
 */
using System;
using JetBrains.Annotations;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;

namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.Modifier
{
    internal class ModifierKeyHandler : KeyHandler<ICommandKey>, IModifierKeyHandler
    {
        private readonly ILog _logger;
        private readonly IKeyboardModel _keyboardModel;

        internal ModifierKeyHandler([NotNull] ILog logger, [NotNull] IKeyboardModel keyboardModel, [NotNull] IKeyEventDispatcher keyEventDispatcher)
            : base(keyEventDispatcher)
        {
            // Fails fast on a null logger or model; the dispatcher is not checked here and goes
            // straight to the base constructor.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _keyboardModel = keyboardModel ?? throw new ArgumentNullException(nameof(keyboardModel));

            _logger.TraceMethod(LogMessageCategories.Modifiers, new Arguments(nameof(logger), logger, nameof(keyboardModel), keyboardModel, nameof(keyEventDispatcher), keyEventDispatcher));
        }

        public event EventHandler<Utilities.EventArgs.ValueEventArgs<ModifierState>?>? ModifierStateChanged;

        /// <summary>
        /// Every read and write of a modifier goes through the model's ModifierState.
        /// </summary>
        public ModifierState CurrentModifierState => _keyboardModel.ModifierState;

        public void ReleaseAllModifiers()
        {
            // Requests whichever flags Modifiers.All contains; only modifiers that are currently
            // on are cleared and reported.
            ReleaseModifiers(Modifiers.All);
        }

        public void ReleaseModifiers(Entities.Layout.Keys.Modifiers modifiers)
        {
            _logger.TraceMethod(LogMessageCategories.Modifiers);

            // Records whether anything changed, so the event fires once at the end and not at all
            // when nothing was on. Example: requesting Ctrl|Shift while only Shift is on clears
            // Shift, sets this to true and raises one event.
            var shouldUpdateModifierState = false;

            // Each check needs the flag to be requested and the modifier to be currently on;
            // HasFlag is true when every bit of its argument is set in modifiers.
            if (modifiers.HasFlag(Entities.Layout.Keys.Modifiers.Ctrl) && CurrentModifierState.Ctrl)
            {
                CurrentModifierState.Ctrl = false;
                shouldUpdateModifierState = true;
                _logger.PrefixedMethodDebug(LogMessageCategories.Modifiers, $"Released {Entities.Layout.Keys.Modifiers.Ctrl}.");
            }

            if (modifiers.HasFlag(Entities.Layout.Keys.Modifiers.Alt) && CurrentModifierState.Alt)
            {
                CurrentModifierState.Alt = false;
                shouldUpdateModifierState = true;
                _logger.PrefixedMethodDebug(LogMessageCategories.Modifiers, $"Released {Entities.Layout.Keys.Modifiers.Alt}.");
            }

            if (modifiers.HasFlag(Entities.Layout.Keys.Modifiers.AltGr) && CurrentModifierState.AltGr)
            {
                CurrentModifierState.AltGr = false;
                shouldUpdateModifierState = true;
                _logger.PrefixedMethodDebug(LogMessageCategories.Modifiers, $"Released {Entities.Layout.Keys.Modifiers.AltGr}.");
            }

            if (modifiers.HasFlag(Entities.Layout.Keys.Modifiers.Shift) && CurrentModifierState.Shift)
            {
                CurrentModifierState.Shift = false;
                shouldUpdateModifierState = true;
                _logger.PrefixedMethodDebug(LogMessageCategories.Modifiers, $"Released {Entities.Layout.Keys.Modifiers.Shift}.");
            }

            if (modifiers.HasFlag(Entities.Layout.Keys.Modifiers.CapsLock) && CurrentModifierState.CapsLock)
            {
                CurrentModifierState.CapsLock = false;
                shouldUpdateModifierState = true;
                _logger.PrefixedMethodDebug(LogMessageCategories.Modifiers, $"Released {Entities.Layout.Keys.Modifiers.CapsLock}.");
            }

            if (modifiers.HasFlag(Entities.Layout.Keys.Modifiers.Fn) && CurrentModifierState.Fn)
            {
                CurrentModifierState.Fn = false;
                shouldUpdateModifierState = true;
                _logger.PrefixedMethodDebug(LogMessageCategories.Modifiers, $"Released {Entities.Layout.Keys.Modifiers.Fn}.");
            }

            if (shouldUpdateModifierState)
            {
                ModifierStateChanged?.Invoke(this, new Utilities.EventArgs.ValueEventArgs<ModifierState>(CurrentModifierState));
            }
        }

        public override void OnKeyActivated(ICommandKey key)
        {
            _logger.TraceMethod(LogMessageCategories.Modifiers, new Arguments(nameof(key), key));

            // AsModifier maps the command key to a Modifiers value; a default result means the key
            // is not a modifier, and the method returns with no event.
            var modifier = key.AsModifier();
            if (modifier == default)
            {
                return;
            }

            // Comparisons are exact, so only a single-flag value toggles anything, while the event
            // below is raised for any non-default value.
            if (modifier == Entities.Layout.Keys.Modifiers.Ctrl)
            {
                // Each activation flips the modifier, so a second press of the same key releases
                // it: Ctrl off becomes on, then off again.
                CurrentModifierState.Ctrl = !CurrentModifierState.Ctrl;
            }
            else if (modifier == Entities.Layout.Keys.Modifiers.Alt)
            {
                CurrentModifierState.Alt = !CurrentModifierState.Alt;
            }
            else if (modifier == Entities.Layout.Keys.Modifiers.AltGr)
            {
                CurrentModifierState.AltGr = !CurrentModifierState.AltGr;
            }
            else if (modifier == Entities.Layout.Keys.Modifiers.Shift)
            {
                CurrentModifierState.Shift = !CurrentModifierState.Shift;
            }
            else if (modifier == Entities.Layout.Keys.Modifiers.CapsLock)
            {
                CurrentModifierState.CapsLock = !CurrentModifierState.CapsLock;
            }
            else if (modifier == Entities.Layout.Keys.Modifiers.Fn)
            {
                CurrentModifierState.Fn = !CurrentModifierState.Fn;
            }
            
            // Raised before the debug log, with the state as read from the model after the flip.
            ModifierStateChanged?.Invoke(this, new Utilities.EventArgs.ValueEventArgs<ModifierState>(CurrentModifierState));
            _logger.PrefixedMethodDebug(LogMessageCategories.Modifiers, $"Updated modifier state: [{CurrentModifierState}]");
        }
    }
}
