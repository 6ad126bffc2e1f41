/*
 * Holds the state of one keyboard key for a view: label, icon, toggle state, spacing, font size
 * and grid position, taken from a layout element at construction. The press, release and activate
 * commands raise events carrying the key id, and press and release also switch the Pressed
 * trigger. Active triggers, added selector styles and the default style all feed
 * UpdateCurrentStyle, which reruns on any change to them. Property setters go through Set, which
 * raises PropertyChanged and a typed change event only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Briteza.Keyboard.Core.Model.Entities.Layout.Elements;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Utilities;
using Briteza.Keyboard.Core.Utilities.EventArgs;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.ViewModel.Style;
using Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors;
using Briteza.Keyboard.Core.ViewModel.Style.Utilities;

namespace Briteza.Keyboard.Core.ViewModel.KeyViewModels
{
    /// <inheritdoc cref="IKeyViewModel" />
    /// <remarks>
    /// The current style is the added style whose selector's triggers are all on, the one with most triggers
    /// winning, else the default style. The Pressed trigger is on between press and release, the Toggled trigger
    /// follows IsToggled.
    /// </remarks>
    public class KeyViewModel : ViewModelBase, IKeyViewModel
    {
        /// <summary>
        /// Added styles keyed by selector; adding a style for a selector that is already present
        /// keeps only the later style.
        /// </summary>
        private readonly Dictionary<IStyleSelector, IKeyStyle> _styles = new Dictionary<IStyleSelector, IKeyStyle>();
        /// <summary>
        /// Active trigger names, stored upper-cased so the same trigger in any letter case counts
        /// once.
        /// </summary>
        private readonly HashSet<string> _activeTriggers = new HashSet<string>();
        private IKeyStyle _defaultStyle;
        private IKeyStyle _currentStyle;
        private string _label;
        private string _icon;
        private bool? _isToggled;
        private KeySpacing _baseSpacing;
        private double? _baseFontSize;

        public KeyViewModel(IKeyElement<IKey> keyElement)
        {
            if (keyElement == null) throw new ArgumentNullException(nameof(keyElement));

            Id = keyElement.Key.Id;
            _label = keyElement.Key.Label;
            _icon = keyElement.Key.Icon;
            // Only a toggle key whose Toggles flag is set starts at false; every other key starts
            // at null, which the Toggled trigger treats like false.
            _isToggled = keyElement.Key is IToggleKey toggleKey && toggleKey.Toggles ? false : (bool?)null;
            Row = keyElement.Row;
            Column = keyElement.Column;
            RowSpan = keyElement.RowSpan;
            ColumnSpan = keyElement.ColumnSpan;

            PressedCommand = new KeyCommand(() =>
            {
                // The trigger is switched before the event is raised, so handlers already find the
                // pressed style in CurrentStyle.
                SetTriggerState(StyleTriggers.Pressed, true);
                Pressed?.Invoke(this, new ValueEventArgs<string>(Id));
            });
            ReleasedCommand = new KeyCommand(() =>
            {
                SetTriggerState(StyleTriggers.Pressed, false);
                Released?.Invoke(this, new ValueEventArgs<string>(Id));
            });
            // Activation raises its event only and leaves the triggers as they are.
            ActivatedCommand = new KeyCommand(() => Activated?.Invoke(this, new ValueEventArgs<string>(Id)));
        }

        public event EventHandler<ValueEventArgs<string>> Pressed;
        public event EventHandler<ValueEventArgs<string>> Released;
        public event EventHandler<ValueEventArgs<string>> Activated;
        public event EventHandler<ValueChangedEventArgs<string>> LabelChanged;
        public event EventHandler<ValueChangedEventArgs<bool?>> IsToggledChanged;
        public event EventHandler<ValueChangedEventArgs<KeySpacing>> BaseSpacingChanged;
        public event EventHandler<ValueChangedEventArgs<double?>> BaseFontSizeChanged;
        public event EventHandler<ValueChangedEventArgs<IKeyStyle>> StyleChanged;

        public ICommand ActivatedCommand { get; }
        public ICommand PressedCommand { get; }
        public ICommand ReleasedCommand { get; }

        public string Id { get; }

        public string Label
        {
            get => _label;
            set => Set(ref _label, value, LabelChanged);
        }

        public string Icon
        {
            get => _icon;
            set
            {
                // Raises PropertyChanged on every set, equal value or not, and has no typed change
                // event.
                _icon = value;
                OnPropertyChanged();
            }
        }

        public bool? IsToggled
        {
            get => _isToggled;
            set
            {
                // The trigger follows real changes only; null and false both turn Toggled off, so
                // going from false to null changes the property but not the style.
                if (Set(ref _isToggled, value, IsToggledChanged))
                {
                    SetTriggerState(StyleTriggers.Toggled, value == true);
                }
            }
        }

        public KeySpacing BaseSpacing
        {
            get => _baseSpacing;
            set => Set(ref _baseSpacing, value, BaseSpacingChanged);
        }

        public double? BaseFontSize
        {
            get => _baseFontSize;
            set => Set(ref _baseFontSize, value, BaseFontSizeChanged);
        }

        public int Row { get; }
        public int Column { get; }
        public int RowSpan { get; }
        public int ColumnSpan { get; }

        public IKeyStyle CurrentStyle
        {
            get => _currentStyle;
            private set => Set(ref _currentStyle, value, StyleChanged);
        }

        public void AddStyle(IStyleSelector selector, IKeyStyle style)
        {
            // Recomputes at once, so a style whose triggers are already on shows without waiting
            // for the next trigger change.
            _styles[selector] = style;
            UpdateCurrentStyle();
        }

        public void ClearStyles()
        {
            // The default style is kept, so the key falls back to it.
            _styles.Clear();
            UpdateCurrentStyle();
        }

        public IKeyStyle GetDefaultStyle() => _defaultStyle;

        public void SetDefaultStyle(IKeyStyle style)
        {
            _defaultStyle = style;
            UpdateCurrentStyle();
        }

        public void SetTriggerState(string trigger, bool state)
        {
            // Recomputes only when the set really changed: turning on a trigger that is already
            // on, or off one that is off, does nothing.
            var changed = state
                ? _activeTriggers.Add(trigger.ToUpperInvariant())
                : _activeTriggers.Remove(trigger.ToUpperInvariant());
            if (changed)
            {
                UpdateCurrentStyle();
            }
        }

        private void UpdateCurrentStyle()
        {
            // Subsets come smallest first, so the last one with a style has the most triggers.
            var style = _defaultStyle;
            foreach (var triggers in _activeTriggers.GenerateSubsets())
            {
                // The lookup relies on the selector built here being equal to the one given to
                // AddStyle. Example: with Pressed and Toggled on and styles for Pressed alone and
                // for both, the two-trigger subset comes last and wins; with single-trigger styles
                // only, whichever subset GenerateSubsets yields later wins.
                if (_styles.TryGetValue(new StyleSelector(triggers.ToArray()), out var selected))
                {
                    style = selected;
                }
            }

            // StyleChanged is raised only when the chosen style differs from the current one.
            CurrentStyle = style;
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged and the change event, when the value changes.
        /// </summary>
        private bool Set<T>(ref T field, T value, EventHandler<ValueChangedEventArgs<T>> changed,
            [CallerMemberName] string propertyName = null)
        {
            // Equal values return false so callers such as IsToggled can skip their follow-up
            // work.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            var oldValue = field;
            // The field is written before the events, so handlers reading the property get the new
            // value.
            field = value;
            OnPropertyChanged(propertyName);
            changed?.Invoke(this, new ValueChangedEventArgs<T>(oldValue, value));
            return true;
        }

        /// <summary>
        /// A command that can always run.
        /// </summary>
        private class KeyCommand : ICommand
        {
            private readonly Action _execute;

            public KeyCommand(Action execute)
            {
                _execute = execute;
            }

            /// <summary>
            /// Adding handlers does nothing, since CanExecute never changes.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter) => _execute();
        }
    }
}
