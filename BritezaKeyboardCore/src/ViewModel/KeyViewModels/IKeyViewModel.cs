/*
 * Contract for the bindable state of one on-screen key. It covers the key's id, label, icon,
 * toggle state, grid placement and current style, and it holds commands for press, release and
 * activation whose outcomes surface as events. Styles are stored as pairs of a selector and a
 * style, alongside a default style, and named triggers can be switched on or off. Property changes
 * are reported both through INotifyPropertyChanged and through typed events that carry the change.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Briteza.Keyboard.Core.Utilities.EventArgs;
using Briteza.Keyboard.Core.ViewModel.Style;
using Briteza.Keyboard.Core.ViewModel.Style.StyleSelectors;

namespace Briteza.Keyboard.Core.ViewModel.KeyViewModels
{
    public interface IKeyViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Events

        /// <summary>
        /// Pressed, Released and Activated each carry a string value rather than the key object.
        /// </summary>
        event EventHandler<ValueEventArgs<string>> Pressed;
        event EventHandler<ValueEventArgs<string>> Released;
        event EventHandler<ValueEventArgs<string>> Activated;

        event EventHandler<ValueChangedEventArgs<string>> LabelChanged;
        /// <summary>
        /// Typed bool? like IsToggled, so a change can go to or from null.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<bool?>> IsToggledChanged;
        event EventHandler<ValueChangedEventArgs<KeySpacing>> BaseSpacingChanged;
        event EventHandler<ValueChangedEventArgs<double?>> BaseFontSizeChanged;
        event EventHandler<ValueChangedEventArgs<IKeyStyle>> StyleChanged;

        #endregion

        #region Properties

        ICommand ActivatedCommand { get; }

        ICommand PressedCommand { get; }

        ICommand ReleasedCommand { get; }

        string Id { get; }

        string Label { get; set; }

        string Icon { get; set; }

        /// <summary>
        /// Null - not a toggle key, True - key is toggled, False - key isn't toggled
        /// </summary>
        bool? IsToggled { get; set; }

        KeySpacing BaseSpacing { get; set; }
        /// <summary>
        /// Nullable, so a key may hold no base font size at all.
        /// </summary>
        double? BaseFontSize { get; set; }

        // Layout
        int Row { get; }

        int Column { get; }

        int RowSpan { get; }

        int ColumnSpan { get; }

        IKeyStyle CurrentStyle { get; }

        #endregion

        #region Methods

        void AddStyle(IStyleSelector selector, IKeyStyle style);

        void ClearStyles();

        IKeyStyle GetDefaultStyle();

        void SetDefaultStyle(IKeyStyle style);

        /// <summary>
        /// Trigger names are plain strings, such as those in StyleTriggers, and each one is set on
        /// or off.
        /// </summary>
        void SetTriggerState(string trigger, bool state);

        #endregion
    }
}
