/*
 * Contract for the keyboard's model, which holds the loaded layout, the current predictions, the
 * modifier state and an on or off value per toggle key. A layout can be loaded from a uri or from
 * a stream, and the model is disposable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Briteza.Keyboard.Core.Model.Entities.Layout;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;

namespace Briteza.Keyboard.Core.Model
{
    internal interface IKeyboardModel : IDisposable
    {
        #region Properties

        ILayout Layout { get; }

        IReadOnlyList<string> Predictions { get; set; }

        ModifierState ModifierState { get; }

        IDictionary<IToggleKey, bool> ToggleKeyStates { get; }

        #endregion

        #region Methods

        void Load(Uri uri);

        void Load(Stream stream);

        #endregion
    }
}
