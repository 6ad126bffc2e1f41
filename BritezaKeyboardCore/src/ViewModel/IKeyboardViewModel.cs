using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Entities.Layout.Grid;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Prediction;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Text;
using Briteza.Keyboard.Core.Model.Entities.Layout.Views;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;
using Briteza.Keyboard.Core.Utilities.EventArgs;
using Briteza.Keyboard.Core.ViewModel.KeyViewModels;
using Briteza.Keyboard.Core.ViewModel.Style;

namespace Briteza.Keyboard.Core.ViewModel
{
    /// <summary>
    /// The main entry point for hosts. It loads layouts, switches views, passes key events on with
    /// the modifier state, and styles keys.
    /// </summary>
    public interface IKeyboardViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Events

        event EventHandler ViewChanged;

        /// <summary>
        /// Key events come in separate groups for text, command and prediction keys. The text and
        /// command events carry the effective key.
        /// </summary>
        event EventHandler<ModifiableKeyEventArgs<ITextKey>> TextKeyDown;
        event EventHandler<ModifiableKeyEventArgs<ITextKey>> TextKeyUp;
        event EventHandler<ModifiableKeyEventArgs<ITextKey>> TextKeyActivated;

        event EventHandler<ModifiableKeyEventArgs<ICommandKey>> CommandKeyDown;
        event EventHandler<ModifiableKeyEventArgs<ICommandKey>> CommandKeyUp;
        event EventHandler<ModifiableKeyEventArgs<ICommandKey>> CommandKeyActivated;

        event EventHandler<KeyEventArgs<IPredictionKey>> PredictionKeyDown;
        event EventHandler<KeyEventArgs<IPredictionKey>> PredictionKeyUp;
        event EventHandler<KeyEventArgs<IPredictionKey>> PredictionKeyActivated;

        /// <summary>
        /// Raised whenever the set of active modifiers changes, so that labels and styles can
        /// follow.
        /// </summary>
        event EventHandler<ValueEventArgs<ModifierState>> ModifierStateChanged;

        /// <summary>
        /// Raised when ShowsEffectiveKeys changes, with its new value.
        /// </summary>
        event EventHandler<ValueEventArgs<bool>> ShowsEffectiveKeysChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The id of the loaded layout
        /// </summary>
        string LayoutId { get; }

        /// <summary>
        /// The id of the currently active layout view
        /// </summary>
        string ViewId { get; }

        /// <summary>
        /// The ids of all available layout views
        /// </summary>
        IReadOnlyList<string> ViewIds { get; }

        /// <summary>
        /// The language of the loaded layout
        /// </summary>
        Language Language { get; }

        /// <summary>
        /// The number of rows in the layout
        /// </summary>
        int Rows { get; }

        /// <summary>
        /// The number of columns in the layout
        /// </summary>
        int Columns { get; }

        /// <summary>
        /// The maximum number of prediction slots in the layout
        /// </summary>
        int PredictionSlots { get; }
        
        /// <summary>
        /// Indicates whether the layout contains prediction scrolling keys
        /// </summary>
        bool HasPredictionScrollingKeys { get; }

        /// <summary>
        /// Gets or sets a value indicating whether prediction scrolling is enabled
        /// </summary>
        bool IsPredictionScrollingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the keys should show
        /// effective values that depend on the keyboard's modifier state
        /// </summary>
        bool ShowsEffectiveKeys { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this keyboard behaves sticky, i.e.,
        /// modifiers activated for a single keypress remain active until a non-modifier
        /// key is pressed
        /// </summary>
        bool StickyModifiers { get; set; }

        /// <summary>
        /// The keys of the currently active layout view
        /// </summary>
        IReadOnlyList<IKeyViewModel> Keys { get; }

        /// <summary>
        /// The currently active modifier state
        /// </summary>
        ModifierState ModifierState { get; }

        /// <summary>
        /// The hierarchy and order by which the layout's keys are grouped
        /// within the currently active layout view
        /// </summary>
        IEnumerable<IGroup<string>> Groups { get; }

        /// <summary>
        /// The logger being used by the keyboard
        /// </summary>
        ILog Logger { get; }

        /// <summary>
        /// The currently active key style provider
        /// </summary>
        IKeyStyleProvider<IKeyStyle> KeyStyleProvider { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads a keyboard layout from a file using one of the supported formats
        /// </summary>
        /// <param name="uri">The uri pointing to the keyboard layout's file</param>
        void Load(Uri uri, string viewId = null);

        /// <summary>
        /// Loads a keyboard layout from a stream using one of the supported formats
        /// </summary>
        /// <param name="stream">The stream containing the keyboard layout</param>
        void Load(Stream stream, string viewId = null);

        /// <summary>
        /// Navigates to another layout view
        /// </summary>
        /// <param name="viewId">The id of the view to navigate to</param>
        void Navigate(string viewId);
        
        /// <summary>
        /// Sets the keyboard's predictions
        /// </summary>
        /// <param name="predictions">The predictions to display by the currently active layout view</param>
        void SetPredictions(IReadOnlyList<string> predictions);

        /// <summary>
        /// Returns the keyboard's current predictions
        /// </summary>
        /// <returns>
        /// An enumerable of the current predictions
        /// </returns>
        IEnumerable<string> GetPredictions();

        /// <summary>
        /// A null value stands for no base font size.
        /// </summary>
        void SetBaseFontSize(double? fontSize);

        /// <summary>
        /// Sets the base spacing between keys.
        /// </summary>
        void SetBaseKeySpacing(KeySpacing keySpacing);

        /// <summary>
        /// Reapplies styles to all keys, for example after KeyStyleProvider has been replaced.
        /// </summary>
        void UpdateKeyStyles();

        #endregion
    }
}
