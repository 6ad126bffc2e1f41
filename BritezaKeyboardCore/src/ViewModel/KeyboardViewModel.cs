/*
 * Turns a loaded keyboard layout into per-key view models and relays input on those keys back out
 * as typed key events. Load has the keyboard model read the layout, InitializeLayout copies its
 * layout-level values, resets modifier and toggle state and asks the navigator for a starting
 * view. The view is only applied when the navigator's Navigate event reaches OnNavigate, which
 * sets View and so rebuilds the key view models, their styles, labels and prediction labels.
 * Presses on key view models are resolved by key id and sent to the key event dispatcher, whose
 * events come back here and are re-raised as text, command or prediction key events carrying the
 * current modifier state. Modifier and toggle changes refresh labels and toggled flags, and the
 * prediction scrolling handler pages through the model's predictions one page of slots at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Briteza.Common.Logging;
using Briteza.Keyboard.Core.Model;
using Briteza.Keyboard.Core.Model.Business.KeyDispatcher;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.Modifier;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.Navigation;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.PredictionScrolling;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.Toggle;
using Briteza.Keyboard.Core.Model.Business.Navigation;
using Briteza.Keyboard.Core.Model.Entities.Commands;
using Briteza.Keyboard.Core.Model.Entities.Layout;
using Briteza.Keyboard.Core.Model.Entities.Layout.Elements;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Prediction;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Text;
using Briteza.Keyboard.Core.Model.Entities.Layout.Views;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;
using Briteza.Keyboard.Core.Utilities;
using Briteza.Keyboard.Core.Utilities.EventArgs;
using Briteza.Keyboard.Core.Utilities.Extensions;
using Briteza.Keyboard.Core.Utilities.Logging;
using Briteza.Keyboard.Core.ViewModel.KeyViewModels;
using Briteza.Keyboard.Core.ViewModel.Style;
using Language = Briteza.Keyboard.Core.Model.Language;
using EventArgs = System.EventArgs;

namespace Briteza.Keyboard.Core.ViewModel
{
    /// <summary>
    /// Represents the view model handling all actions required to display a layout.
    /// </summary>
    /// <seealso cref="IKeyboardViewModel" />
    /// <seealso cref="ViewModelBase" />
    internal class KeyboardViewModel : ViewModelBase, IKeyboardViewModel
    {
        #region Constructors

        /// <summary>
        /// Every collaborator except the key style provider is null-checked before any of them is
        /// used. Event subscriptions are made last, so no handler can run against a half-filled
        /// instance.
        /// </summary>
        internal KeyboardViewModel(
            ILog logger,
            INavigator navigator,
            IKeyboardModel keyboardModel,
            IKeyViewModelFactory keyViewModelFactory,
            IKeyStyleProvider<IKeyStyle> keyStyleProvider,
            IKeyEventDispatcher keyEventDispatcher,
            IToggleKeyHandler toggleKeyHandler,
            IModifierKeyHandler modifierKeyHandler,
            INavigationKeyHandler navigationKeyHandler,
            IPredictionScrollingKeyHandler predictionScrollingKeyHandler)
        {
            Logger = logger ?? throw new ArgumentException("Logger must not be null!", nameof(logger));
            _keyboardModel = keyboardModel ?? throw new ArgumentNullException(nameof(keyboardModel));
            _navigator = navigator ?? throw new ArgumentNullException(nameof(navigator));
            _keyViewModelFactory = keyViewModelFactory ?? throw new ArgumentNullException(nameof(keyViewModelFactory));
            // Assigned through the property setter rather than the field, so a non-null provider
            // also raises PropertyChanged here.
            KeyStyleProvider = keyStyleProvider;
            _keyEventDispatcher = keyEventDispatcher ?? throw new ArgumentNullException(nameof(keyEventDispatcher));
            _toggleKeyHandler = toggleKeyHandler ?? throw new ArgumentNullException(nameof(toggleKeyHandler));
            _modifierKeyHandler = modifierKeyHandler ?? throw new ArgumentNullException(nameof(modifierKeyHandler));
            _navigationKeyHandler =
                navigationKeyHandler ?? throw new ArgumentNullException(nameof(navigationKeyHandler));
            _predictionScrollingKeyHandler = predictionScrollingKeyHandler ??
                                             throw new ArgumentNullException(nameof(predictionScrollingKeyHandler));

            Logger.TraceMethod(LogMessageCategories.None, new Arguments(
                nameof(logger), logger,
                nameof(keyboardModel), keyboardModel,
                nameof(keyEventDispatcher), keyEventDispatcher,
                nameof(navigationKeyHandler), navigationKeyHandler,
                nameof(modifierKeyHandler), modifierKeyHandler,
                nameof(toggleKeyHandler), toggleKeyHandler
            ));

            // Goes through the setter, which pushes the flag to the prediction scrolling handler,
            // so this must come after that handler's field is assigned.
            IsPredictionScrollingEnabled = true;
            StickyModifiers = false;

            // View is only ever set from OnNavigate, so without this subscription no view, and
            // therefore no key view models, would ever be built.
            _navigator.Navigate += OnNavigate;

            // Completes the round trip: key view models send key events to the dispatcher, and its
            // events come back here to be re-raised by key type.
            _keyEventDispatcher.KeyDown += OnKeyDown;
            _keyEventDispatcher.KeyUp += OnKeyUp;
            _keyEventDispatcher.KeyActivated += OnKeyActivated;

            _toggleKeyHandler.StateChanged += OnToggleStateChanged;

            _modifierKeyHandler.ModifierStateChanged += OnModifierStateChanged;

            _predictionScrollingKeyHandler.NextPredictions += OnNextPredictions;
            _predictionScrollingKeyHandler.PreviousPredictions += OnPreviousPredictions;

            // Keys is still null at this point, so the call only stores the default spacing that
            // UpdateKeys later hands to each new key view model.
            SetBaseKeySpacing(new KeySpacing(10, 10));
        }


        #endregion

        #region Events

        /// <inheritdoc />
        public event EventHandler ViewChanged;

        /// <inheritdoc />
        public event EventHandler<ModifiableKeyEventArgs<ITextKey>> TextKeyDown;

        /// <inheritdoc />
        public event EventHandler<ModifiableKeyEventArgs<ITextKey>> TextKeyUp;

        /// <inheritdoc />
        public event EventHandler<ModifiableKeyEventArgs<ITextKey>> TextKeyActivated;

        /// <inheritdoc />
        public event EventHandler<ModifiableKeyEventArgs<ICommandKey>> CommandKeyDown;

        /// <inheritdoc />
        public event EventHandler<ModifiableKeyEventArgs<ICommandKey>> CommandKeyUp;

        /// <inheritdoc />
        public event EventHandler<ModifiableKeyEventArgs<ICommandKey>> CommandKeyActivated;

        /// <inheritdoc />
        public event EventHandler<KeyEventArgs<IPredictionKey>> PredictionKeyDown;

        /// <inheritdoc />
        public event EventHandler<KeyEventArgs<IPredictionKey>> PredictionKeyUp;

        /// <inheritdoc />
        public event EventHandler<KeyEventArgs<IPredictionKey>> PredictionKeyActivated;

        /// <inheritdoc />
        public event EventHandler<ValueEventArgs<ModifierState>> ModifierStateChanged;

        /// <inheritdoc />
        public event EventHandler<ValueEventArgs<bool>> ShowsEffectiveKeysChanged;

        #endregion

        #region Properties

        /// <summary>
        /// The setter reads value.Id, so the view must not be null. Its order matters: ViewId is
        /// updated, then UpdateView rebuilds the keys, and only then is ViewChanged raised, so
        /// listeners already see the new Keys.
        /// </summary>
        private ILayoutView View
        {
            get => _view;
            set
            {
                _view = value;
                ViewId = _view.Id;
                UpdateView(_view);
                ViewChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public string LayoutId
        {
            get => _layoutId;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.Layout, _layoutId, value);

                _layoutId = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public string ViewId
        {
            get => _viewId;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.View, _viewId, value);

                _viewId = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<string> ViewIds
        {
            get => _viewIds;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.View, _viewIds, value);

                _viewIds = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public Language Language
        {
            get => _layoutLanguage;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.Layout, _layoutLanguage, value);

                _layoutLanguage = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public int Rows
        {
            get => _rows;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.Layout, _rows, value);

                _rows = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public int Columns
        {
            get => _columns;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.Layout, _columns, value);

                _columns = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public int PredictionSlots
        {
            get => _predictionSlots;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.Prediction, _predictionSlots, value);

                _predictionSlots = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool HasPredictionScrollingKeys
        {
            get => _hasPredictionScrollingKeys;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.Prediction, _hasPredictionScrollingKeys, value);

                _hasPredictionScrollingKeys = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public bool IsPredictionScrollingEnabled
        {
            get => _isPredictionScrollingEnabled;
            set
            {
                Logger.TraceProperty(LogMessageCategories.Prediction, _isPredictionScrollingEnabled, value);

                _isPredictionScrollingEnabled = value;
                OnPropertyChanged();

                // The handler's own IsEnabled mirrors this flag; OnNextPredictions and
                // OnPreviousPredictions check the flag here as well.
                _predictionScrollingKeyHandler.IsEnabled = _isPredictionScrollingEnabled;
            }
        }
        
        /// <inheritdoc />
        public bool ShowsEffectiveKeys
        {
            get => _showsEffectiveKeys;
            set
            {
                Logger.TraceProperty(LogMessageCategories.View, _showsEffectiveKeys, value);

                _showsEffectiveKeys = value;
                // Re-labels every text key at once, choosing between the base key and its
                // modifier-translated key. There is no equality check, so setting the same value
                // still re-labels. ShowsEffectiveKeysChanged is raised instead of PropertyChanged.
                UpdateKeyContent();

                ShowsEffectiveKeysChanged?.Invoke(this, new ValueEventArgs<bool>(_showsEffectiveKeys));
            }
        }

        /// <inheritdoc />
        public bool StickyModifiers
        {
            get => _stickyModifiers;
            set
            {
                Logger.TraceProperty(LogMessageCategories.Modifiers, _stickyModifiers, value);

                _stickyModifiers = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public IReadOnlyList<IKeyViewModel> Keys
        {
            get => _keys;
            private set
            {
                Logger.TraceProperty(LogMessageCategories.Key, _keys, value);

                _keys = value;

                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public ModifierState ModifierState
            => _modifierKeyHandler?.CurrentModifierState;

        /// <inheritdoc />
        public IEnumerable<IGroup<string>> Groups
        {
            get => _groups;
            private set
            {
                // Notification is skipped when the same group collection is assigned again. This
                // matters because both InitializeLayout and UpdateView assign the view's groups.
                if (ReferenceEquals(_groups, value)) return;
                _groups = value;
                OnPropertyChanged();
            }
        }

        /// <inheritdoc />
        public ILog Logger { get; }

        /// <inheritdoc />
        public IKeyStyleProvider<IKeyStyle> KeyStyleProvider
        {
            get => _keyStyleProvider;
            set
            {
                if (ReferenceEquals(_keyStyleProvider, value)) return;
                _keyStyleProvider = value ?? throw new ArgumentNullException(nameof(value));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Kept so key view models created later in UpdateKeys receive the value last passed to
        /// SetBaseFontSize, and not only the ones alive when it was set.
        /// </summary>
        private double? BaseFontSize { get; set; }

        private KeySpacing BaseKeySpacing { get; set; }

        /// <summary>
        /// Every assignment clamps to the range from 0 to Count - 1 and then refreshes the
        /// prediction keys, even when the value is unchanged. With 10 predictions, 12 becomes 9 and
        /// -4 becomes 0. An empty list gives Min(-1, value), which Max then lifts to 0. With no
        /// predictions at all, the index is 0.
        /// </summary>
        private int CurrentPredictionsStartIndex
        {
            get => _currentPredictionsStartIndex;
            set
            {
                Logger.TraceProperty(LogMessageCategories.Prediction, _currentPredictionsStartIndex, value);

                if (_keyboardModel.Predictions == null)
                {
                    _currentPredictionsStartIndex = 0;
                }
                else
                {
                    _currentPredictionsStartIndex = Math.Max(0, Math.Min(_keyboardModel.Predictions.Count - 1, value));
                }

                UpdatePredictionKeys();
            }
        }
        #endregion

        #region Methods

        /// <inheritdoc />
        public void Load(Uri uri, string viewId = null)
        {
            Logger.TraceMethod(LogMessageCategories.Layout, new Arguments(nameof(uri), uri, nameof(viewId), viewId));

            Logger.InfoCallerData(GetType().Name, $"{LogMessageCategories.Layout} - Loading layout file {uri}...");
            // The model must finish loading before InitializeLayout, which reads
            // _keyboardModel.Layout.
            _keyboardModel.Load(uri);

            InitializeLayout(viewId);
        }

        /// <inheritdoc />
        public void Load(Stream stream, string viewId = null)
        {
            Logger.TraceMethod(LogMessageCategories.Layout, new Arguments(nameof(viewId), viewId));

            Logger.InfoCallerData(GetType().Name, $"{LogMessageCategories.Layout} - Loading layout from stream...");
            _keyboardModel.Load(stream);

            InitializeLayout(viewId);
        }

        /// <inheritdoc />
        public void Navigate(string viewId)
        {
            Logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(viewId), viewId));

            // The view is looked up here only for validation. The switch itself happens when the
            // navigator raises Navigate, using the id as stored in the layout.
            if (string.IsNullOrWhiteSpace(viewId)) throw new ArgumentException("viewId must not be null or empty!");

            var layout = _keyboardModel.Layout;
            if (layout == null) throw new InvalidOperationException("A layout must be loaded before navigating to a view!");

            var view = layout.GetView(viewId);
            if (view == null) throw new ArgumentException($"Could not find view with id {viewId}.", nameof(viewId));

            _navigator.NavigateToView(view.Id);
        }

        /// <inheritdoc />
        public void SetBaseFontSize(double? fontSize)
        {
            Logger.TraceMethod(LogMessageCategories.Font, new Arguments(nameof(fontSize), fontSize));

            BaseFontSize = fontSize;
            // Key view models that already exist are updated immediately; ones built later get the
            // stored BaseFontSize in UpdateKeys.
            if (Keys != null)
            {
                foreach (var keyViewModel in Keys)
                {
                    keyViewModel.BaseFontSize = fontSize;
                }
            }
        }

        /// <inheritdoc />
        public void SetBaseKeySpacing(KeySpacing keySpacing)
        {
            Logger.TraceMethod(LogMessageCategories.Spacing, new Arguments(nameof(keySpacing), keySpacing));

            BaseKeySpacing = keySpacing ?? throw new ArgumentNullException(nameof(keySpacing));
            if (Keys != null)
            {
                foreach (var keyViewModel in Keys)
                {
                    keyViewModel.BaseSpacing = keySpacing;
                }
            }
        }

        /// <inheritdoc />
        public void UpdateKeyStyles()
        {
            // Needs View because UpdateKeyStyle looks each key element up in the current view.
            // Call it after KeyStyleProvider changes, since the setter does not restyle the keys.
            if (View != null && Keys != null)
            {
                foreach (var keyViewModel in Keys)
                {
                    UpdateKeyStyle(keyViewModel);
                }
            }
        }

        /// <inheritdoc />
        public void SetPredictions(IReadOnlyList<string> predictions)
        {
            Logger.TraceMethod(LogMessageCategories.Prediction, new Arguments(nameof(predictions), predictions));

            // The model keeps the full list. Resetting the start index then shows the new list
            // from its first entry, because the index setter calls UpdatePredictionKeys.
            _keyboardModel.Predictions = predictions;

            CurrentPredictionsStartIndex = 0;
        }

        /// <inheritdoc />
        public IEnumerable<string> GetPredictions()
        {
            Logger.TraceMethod(LogMessageCategories.Prediction);

            // Returns the whole list stored on the model, not just the page currently shown on the
            // prediction keys.
            return _keyboardModel?.Predictions;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposeManaged)
        {
            Logger.TraceMethod(LogMessageCategories.None, new Arguments(nameof(disposeManaged), disposeManaged));

            base.Dispose(disposeManaged);

            // When called for finalization only, the base cleanup is all that runs; handlers and
            // key handlers are left alone.
            if (!disposeManaged) return;
            
            Logger.InfoCallerData(GetType().Name, $"");

            // Handlers attached in the constructor are detached, and the key handlers passed in
            // are disposed. The navigator and the key event dispatcher are only unsubscribed, not
            // disposed.
            if (_navigator != null)
            {
                _navigator.Navigate -= OnNavigate;
            }

            if (_navigationKeyHandler != null)
            {
                _navigationKeyHandler.Dispose();
            }

            if (_modifierKeyHandler != null)
            {
                _modifierKeyHandler.ModifierStateChanged -= OnModifierStateChanged;
                _modifierKeyHandler.Dispose();
            }

            if (_keyEventDispatcher != null)
            {
                _keyEventDispatcher.KeyDown -= OnKeyDown;
                _keyEventDispatcher.KeyUp -= OnKeyUp;
                _keyEventDispatcher.KeyActivated -= OnKeyActivated;
            }

            if (_toggleKeyHandler != null)
            {
                _toggleKeyHandler.Dispose();
            }

            if (_predictionScrollingKeyHandler != null)
            {
                _predictionScrollingKeyHandler.NextPredictions -= OnNextPredictions;
                _predictionScrollingKeyHandler.PreviousPredictions -= OnPreviousPredictions;
                _predictionScrollingKeyHandler.Dispose();
            }
        }

        /// <summary>
        /// Requires a loaded layout, since layout is dereferenced straight away. Layout-level
        /// properties are set before any view is applied, so views built afterwards see the right
        /// values.
        /// </summary>
        private void InitializeLayout(string viewId = null)
        {
            var layout = _keyboardModel.Layout;

            LayoutId = layout.Id;
            Language = new Language(layout.Language.Name, layout.Language.Code);
            Rows = layout.Rows;
            Columns = layout.Columns;

            ViewIds = layout.Views.Select(layoutView => layoutView.Id).ToList();

            // Releases any modifier still held from the previous layout, so the new layout starts
            // unmodified.
            _modifierKeyHandler.ReleaseAllModifiers();

            // Only keys whose Toggles flag is true are registered. These are the same keys whose
            // toggle state UpdateKeys reads from State.
            _toggleKeyHandler.Initialize(layout.GetKeys<IToggleKey>().Where(toggleKey => toggleKey.Toggles));

            // Without a view id, the first view in the layout is used. First() throws
            // InvalidOperationException if the layout defines no views.
            var view = !string.IsNullOrWhiteSpace(viewId) ? layout.GetView(viewId) : layout.Views.First();
            if (view == null) throw new ArgumentException($"Could not find view with id {viewId}.", nameof(viewId));

            Groups = view.Groups;

            // View is not set here. The navigator's Navigate event reaches OnNavigate, and that
            // handler applies the view.
            _navigator.NavigateToView(view.Id);
        }

        /// <summary>
        /// Old key view models are unsubscribed and disposed before being replaced, so a disposed
        /// key can no longer send events to the dispatcher.
        /// </summary>
        private void UpdateKeys(ILayoutView layoutView)
        {
            Logger.TraceMethod(LogMessageCategories.Key, new Arguments(nameof(layoutView), layoutView));

            if (layoutView == null) throw new ArgumentNullException(nameof(layoutView));

            if (Keys != null)
            {
                foreach (var keyViewModel in Keys)
                {
                    keyViewModel.Pressed -= KeyViewModelOnPressed;
                    keyViewModel.Released -= KeyViewModelOnReleased;
                    keyViewModel.Activated -= KeyViewModelOnActivated;

                    keyViewModel.Dispose();
                }
            }

            // One view model is created per key element through the factory, in the view's element
            // order.
            Keys = layoutView.KeyElements.Select(keyElement => _keyViewModelFactory.Create(keyElement)).ToList();

            foreach (var keyViewModel in Keys)
            {
                // Each view model is matched back to its element by an ordinal comparison of key
                // ids; with duplicate ids the first element wins. A view model whose Id matches no
                // element gets no event handlers, base sizes, style or content.
                var keyElement = layoutView.KeyElements.FirstOrDefault(element => string.Equals(element.Key.Id, keyViewModel.Id, StringComparison.Ordinal));
                if (keyElement != null)
                {
                    keyViewModel.Pressed += KeyViewModelOnPressed;
                    keyViewModel.Released += KeyViewModelOnReleased;
                    keyViewModel.Activated += KeyViewModelOnActivated;
                    keyViewModel.BaseFontSize = BaseFontSize;
                    keyViewModel.BaseSpacing = BaseKeySpacing;

                    // Content and style are applied after the base values are set, and only once
                    // the view model is wired up.
                    UpdateKeyContent(keyViewModel);
                    UpdateKeyStyle(keyViewModel);

                    if (keyElement.Key is IToggleKey toggleKey && toggleKey.Toggles)
                    {
                        // Only toggling keys get a non-null IsToggled. OnToggleStateChanged relies
                        // on that to pick which view models to update.
                        keyViewModel.IsToggled = _toggleKeyHandler.State[toggleKey];
                    }
                }
            }

            // Runs once the new Keys list exists, because prediction labels are written onto the
            // view models found in it.
            UpdatePredictionKeys();
        }

        /// <summary>
        /// Prediction key elements are sorted by their key's Order and paired with key view models
        /// by id. They are then filled from the page that starts at CurrentPredictionsStartIndex
        /// and holds at most PredictionSlots entries. For example, with 7 predictions, 3 slots and
        /// a start of 3, entries 3, 4 and 5 are shown. With a start of 6, only entry 6 is shown,
        /// and ElementAtOrDefault gives the remaining keys null.
        /// </summary>
        private void UpdatePredictionKeys()
        {
            Logger.TraceMethod(LogMessageCategories.Prediction);

            if (View != null && Keys != null)
            {
                var predictionKeyElements = View.PredictionKeyElements?.OrderBy(element => element.Key.Order).ToArray();
                // A view without prediction keys has nothing to fill, so the method returns before
                // touching the predictions.
                if (!(predictionKeyElements?.Any() ?? false)) return;

                var predictionKeyViewModels = new List<IKeyViewModel>();
                foreach (var predictionKey in predictionKeyElements)
                {
                    var keyViewModel =
                        Keys.FirstOrDefault(keyViewModel => string.Equals(keyViewModel.Id, predictionKey.Key.Id, StringComparison.Ordinal));
                    if (keyViewModel != null)
                    {
                        predictionKeyViewModels.Add(keyViewModel);
                    }
                }

                var predictions = new List<string>();
                if (_keyboardModel.Predictions != null)
                {
                    predictions = _keyboardModel.Predictions.Skip(CurrentPredictionsStartIndex).Take(PredictionSlots).ToList();
                }

                for (var index = 0; index < predictionKeyElements.Length; index++)
                {
                    var prediction = predictions.ElementAtOrDefault(index);
                    // Both the layout's key objects and the key view models are updated; the
                    // second loop sets only the visible labels.
                    predictionKeyElements[index].Key.UpdatePrediction(prediction);
                }
                
                for (var index = 0; index < predictionKeyViewModels.Count; index++)
                {
                    var prediction = predictions.ElementAtOrDefault(index);
                    predictionKeyViewModels[index].Label= prediction;
                }
            }
        }

        /// <summary>
        /// Called only while View is set. A style named on the key element overrides the key's own
        /// style, and an unknown or missing name falls back to the provider's default pack. Styles
        /// are cleared before being re-added, so repeated calls do not pile up named styles.
        /// </summary>
        private void UpdateKeyStyle(IKeyViewModel keyViewModel)
        {
            var keyElement = View.GetKeyElement<IKey>(keyViewModel.Id);

            var styleName = !string.IsNullOrEmpty(keyElement?.Style)
                ? keyElement.Style
                : keyElement?.Key.Style;
            var stylePack = _keyStyleProvider.GetStylePack(styleName) ?? _keyStyleProvider.DefaultStylePack;

            if (stylePack?.DefaultStyle != null)
            {
                keyViewModel.SetDefaultStyle(stylePack.DefaultStyle);
            }

            keyViewModel.ClearStyles();
            if (stylePack?.Styles != null)
            {
                foreach (var namedStyle in stylePack.Styles)
                {
                    keyViewModel.AddStyle(namedStyle.Key, namedStyle.Value);
                }
            }
        }

        /// <summary>
        /// Only text keys get new content; other key types keep whatever the factory gave them. The
        /// base key is translated against all text keys in the layout using the current modifier
        /// state, and ShowsEffectiveKeys decides which key's label and icon are shown.
        /// </summary>
        private void UpdateKeyContent(IKeyViewModel keyViewModel)
        {
            var keyElement = View?.GetKeyElement<ITextKey>(keyViewModel.Id);
            if (keyElement != null)
            {
                var baseKey = keyElement.Key;
                var modifierState = _modifierKeyHandler.CurrentModifierState;
                var effectiveKey = baseKey.Translate(_keyboardModel.Layout.GetKeys<ITextKey>(), modifierState);
                keyViewModel.Label = ShowsEffectiveKeys ? effectiveKey.Label : baseKey.Label;
                keyViewModel.Icon = ShowsEffectiveKeys ? effectiveKey.Icon : baseKey.Icon;
            }
        }

        private void UpdateKeyContent()
        {
            if (Keys != null)
            {
                foreach (var keyViewModel in Keys)
                {
                    UpdateKeyContent(keyViewModel);
                }
            }
        }

        private void UpdateView(ILayoutView view)
        {
            Logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(view), view));

            // PredictionSlots must be set before UpdateKeys, because UpdatePredictionKeys uses it
            // to size the page of predictions.
            PredictionSlots = view.PredictionSlots();
            HasPredictionScrollingKeys = view.HasPredictionScrollingKeys();

            UpdateKeys(view);

            Groups = view.Groups;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only view models with a non-null IsToggled, which UpdateKeys sets for toggling keys, are
        /// changed. This leaves keys that share an id but do not toggle untouched.
        /// </summary>
        private void OnToggleStateChanged(object sender, ToggleKeyStateChangedEventArgs args)
        {
            Logger.TraceMethod(LogMessageCategories.Toggles, new Arguments(nameof(sender), sender, nameof(args), args));

            if (Keys != null)
            {
                foreach (var keyViewModel in Keys.Where(keyViewModel =>
                    keyViewModel.IsToggled.HasValue && string.Equals(keyViewModel.Id, args.ToggleKey.Id, StringComparison.Ordinal)))
                {
                    keyViewModel.IsToggled = args.NewValue;
                }
            }
        }

        private void OnNavigate(object sender, ValueEventArgs<string> args)
        {
            Logger.TraceMethod(LogMessageCategories.View, new Arguments(nameof(sender), sender, nameof(args), args));

            var viewId = args.Value;
            var layoutView = _keyboardModel.Layout.GetView(viewId);
            // An unknown view id is logged and the navigator is asked to go back, leaving the
            // current View unchanged.
            if (layoutView == null)
            {
                Logger.WarnCallerData(GetType().Name, $"{LogMessageCategories.View} - Navigation handler attempted to navigate to non-existent view {viewId}.");

                _navigator.NavigateBack();
                return;
            }

            View = layoutView;
        }

        private void OnModifierStateChanged(object sender, ValueEventArgs<ModifierState> args)
        {
            Logger.TraceMethod(LogMessageCategories.Modifiers, new Arguments(nameof(sender), sender, nameof(args), args));

            // Labels are refreshed before the event is forwarded, so subscribers to
            // ModifierStateChanged already see the translated labels.
            UpdateKeyContent();

            ModifierStateChanged?.Invoke(this, args);
        }

        private void OnPreviousPredictions(object sender, EventArgs args)
        {
            Logger.TraceMethod(LogMessageCategories.Prediction, new Arguments(nameof(sender), sender, nameof(args), args));

            // Moving back a page needs a start index past 0; the setter clamps the result at 0, so
            // with 4 slots a start of 3 drops to 0 as a start of 4 does.
            if (_keyboardModel.Predictions != null && IsPredictionScrollingEnabled && CurrentPredictionsStartIndex > 0)
            {
                CurrentPredictionsStartIndex -= PredictionSlots;
            }
        }

        /// <summary>
        /// The index advances only if the next page would start inside the list. With 10
        /// predictions and 4 slots it moves 0, then 4, then 8, and stops at 8 because 12 &lt;= 9 is
        /// false. With 8 predictions it stops at 4, which shows entries 4 to 7.
        /// </summary>
        private void OnNextPredictions(object sender, EventArgs args)
        {
            Logger.TraceMethod(LogMessageCategories.Prediction, new Arguments(nameof(sender), sender, nameof(args), args));

            if (_keyboardModel.Predictions != null && IsPredictionScrollingEnabled &&
                CurrentPredictionsStartIndex + PredictionSlots <= _keyboardModel.Predictions.Count - 1)
            {
                CurrentPredictionsStartIndex += PredictionSlots;
            }
        }

        /// <summary>
        /// Key view models report only a key id. It is resolved to the layout's key before
        /// dispatch, and the dispatcher's KeyDown then reaches OnKeyDown.
        /// </summary>
        private void KeyViewModelOnPressed(object sender, ValueEventArgs<string> valueEventArgs)
        {
            _keyEventDispatcher.Send(_keyboardModel.Layout.GetKey<IKey>(valueEventArgs.Value), KeyEvent.Down);
        }

        private void KeyViewModelOnReleased(object sender, ValueEventArgs<string> valueEventArgs)
        {
            _keyEventDispatcher.Send(_keyboardModel.Layout.GetKey<IKey>(valueEventArgs.Value), KeyEvent.Up);
        }

        private void KeyViewModelOnActivated(object sender, ValueEventArgs<string> valueEventArgs)
        {
            _keyEventDispatcher.Send(_keyboardModel.Layout.GetKey<IKey>(valueEventArgs.Value), KeyEvent.Activated);
        }

        private void OnKeyDown(object sender, ValueEventArgs<IKey> args)
        {
            Logger.TraceMethod(LogMessageCategories.Key, new Arguments(nameof(sender), sender, nameof(args), args));

            // Cases are tried in order, so a key that is both a text key and a command key is
            // raised only as a text key. Keys of any other type raise nothing.
            switch (args.Value)
            {
                case ITextKey textKey:
                    TextKeyDown?.Invoke(this, CreateModifiableKeyEventArgs(textKey));
                    break;
                case ICommandKey commandKey:
                    CommandKeyDown?.Invoke(this, CreateModifiableKeyEventArgs(commandKey));
                    break;
                case IPredictionKey predictionKey:
                    PredictionKeyDown?.Invoke(this, new KeyEventArgs<IPredictionKey>(predictionKey, _modifierKeyHandler.CurrentModifierState));
                    break;
            }
        }

        private void OnKeyUp(object sender, ValueEventArgs<IKey> args)
        {
            Logger.TraceMethod(LogMessageCategories.Key, new Arguments(nameof(sender), sender, nameof(args), args));

            switch (args.Value)
            {
                case ITextKey textKey:
                    TextKeyUp?.Invoke(this, CreateModifiableKeyEventArgs(textKey));
                    break;
                case ICommandKey commandKey:
                    CommandKeyUp?.Invoke(this, CreateModifiableKeyEventArgs(commandKey));
                    break;
                case IPredictionKey predictionKey:
                    PredictionKeyUp?.Invoke(this, new KeyEventArgs<IPredictionKey>(predictionKey, _modifierKeyHandler.CurrentModifierState));
                    break;
            }
        }

        private void OnKeyActivated(object sender, ValueEventArgs<IKey> args)
        {
            Logger.TraceMethod(LogMessageCategories.Key, new Arguments(nameof(sender), sender, nameof(args), args));

            // These flags stay false for text and prediction keys, so activating either of them
            // counts as a key that ends non-sticky modifiers.
            var isModifierKey = false;
            var isNavigationKey = false;

            switch (args.Value)
            {
                case ITextKey textKey:
                    // The event args are built before any modifiers are released, so the activated
                    // key still carries the modifier state that was active when it was pressed.
                    TextKeyActivated?.Invoke(this, CreateModifiableKeyEventArgs(textKey));
                    break;
                case ICommandKey commandKey:
                    CommandKeyActivated?.Invoke(this, CreateModifiableKeyEventArgs(commandKey));
                    // A command key whose AsModifier is not the default value is itself a
                    // modifier. Its activation must not release the modifiers it just set.
                    isModifierKey = commandKey.AsModifier() != default(Modifiers);
                    isNavigationKey = commandKey.IsNavigationKey();
                    break;
                case IPredictionKey predictionKey:
                    PredictionKeyActivated?.Invoke(this, new KeyEventArgs<IPredictionKey>(predictionKey, _modifierKeyHandler.CurrentModifierState));
                    break;
            }

            // With StickyModifiers off, for example after Shift and then 'a': activating Shift
            // sets isModifierKey, so nothing is released. Activating 'a' raises TextKeyActivated
            // with Shift in the state, then releases Ctrl, Alt, AltGr, Shift and Fn, and sets
            // every command key carrying one of those five commands to untoggled.
            if (!StickyModifiers && !isModifierKey && !isNavigationKey)
            {
                _modifierKeyHandler.ReleaseModifiers(Modifiers.Ctrl | Modifiers.Alt | Modifiers.AltGr | Modifiers.Shift | Modifiers.Fn);

                var modifierKeys = _keyboardModel.Layout.GetKeys<ICommandKey>()?.Where(key =>
                        string.Equals(key.Command, ModifierCommands.Ctrl, StringComparison.Ordinal) ||
                        string.Equals(key.Command, ModifierCommands.Alt, StringComparison.Ordinal) ||
                        string.Equals(key.Command, ModifierCommands.AltGr, StringComparison.Ordinal) ||
                        string.Equals(key.Command, ModifierCommands.Shift, StringComparison.Ordinal) ||
                        string.Equals(key.Command, ModifierCommands.Fn, StringComparison.Ordinal));

                if (modifierKeys != null)
                {
                    foreach (var modifierKey in modifierKeys)
                    {
                        _toggleKeyHandler.Toggle(modifierKey, false);
                    }
                }
            }
        }

        private ModifiableKeyEventArgs<T> CreateModifiableKeyEventArgs<T>(T key) where T : IModifiableKey
        {
            Logger.TraceMethod(LogMessageCategories.Key, new Arguments(nameof(key), key));

            var modifierState = _modifierKeyHandler.CurrentModifierState;
            // The key is translated against the layout's keys of the same type T. The args carry
            // the base key, the effective key and the modifier state used for the translation.
            var effectiveKey = key.Translate(_keyboardModel.Layout.GetKeys<T>(), modifierState);
            return new ModifiableKeyEventArgs<T>(key, effectiveKey, modifierState);
        }
        #endregion

        #region Privates

        private readonly INavigator _navigator;
        private readonly IKeyboardModel _keyboardModel;
        private readonly IToggleKeyHandler _toggleKeyHandler;
        private readonly IKeyEventDispatcher _keyEventDispatcher;
        private readonly IModifierKeyHandler _modifierKeyHandler;
        private readonly IKeyViewModelFactory _keyViewModelFactory;
        private readonly INavigationKeyHandler _navigationKeyHandler;
        private readonly IPredictionScrollingKeyHandler _predictionScrollingKeyHandler;
        /// <summary>
        /// Written only by the View setter, which OnNavigate calls.
        /// </summary>
        private ILayoutView _view;
        private IReadOnlyList<string> _viewIds;
        private IReadOnlyList<IKeyViewModel> _keys;
        private IEnumerable<IGroup<string>> _groups;
        private IKeyStyleProvider<IKeyStyle> _keyStyleProvider;
        private int _rows;
        private int _columns;
        private string _viewId;
        private string _layoutId;
        private int _predictionSlots;
        private Language _layoutLanguage;
        private bool _hasPredictionScrollingKeys;
        /// <summary>
        /// Holds the index of the first prediction on the current page; always written through
        /// CurrentPredictionsStartIndex so it stays clamped.
        /// </summary>
        private int _currentPredictionsStartIndex;
        private bool _isPredictionScrollingEnabled;
        private bool _stickyModifiers;
        /// <summary>
        /// Starts as true, so labels show modifier-translated keys until ShowsEffectiveKeys is set
        /// to false.
        /// </summary>
        private bool _showsEffectiveKeys = true;
        #endregion
    }
}
