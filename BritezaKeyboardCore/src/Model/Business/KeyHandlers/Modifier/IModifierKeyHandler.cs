/*
 * Contract for a command key handler that holds the current modifier state, announces changes
 * through an event, and releases either all modifiers or chosen ones.
 */
using System;
using Briteza.Keyboard.Core.Model.Business.KeyHandlers.Modifier;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;
using Briteza.Keyboard.Core.Utilities.EventArgs;


namespace Briteza.Keyboard.Core.Model.Business.KeyHandlers.Modifier
{
    internal interface IModifierKeyHandler : IKeyHandler<ICommandKey>, IDisposable
    {
        event EventHandler<ValueEventArgs<ModifierState>> ModifierStateChanged;

        ModifierState CurrentModifierState { get; }

        void ReleaseAllModifiers();

        /// <summary>
        /// The flags argument can name several modifiers at once.
        /// </summary>
        void ReleaseModifiers(Entities.Layout.Keys.Modifiers modifiers);
    }
}
