/*
 * Adds a second key, the effective key, to the base key event data, which also holds the pressed
 * key and the modifier state.
 */
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Modifiers;

namespace Briteza.Keyboard.Core.Model.Business.KeyDispatcher
{
    public class ModifiableKeyEventArgs<T> : KeyEventArgs<T> where T : IModifiableKey
    {
        #region Constructor

        public ModifiableKeyEventArgs(T key, T effectiveKey, ModifierState modifiers) : base(key, modifiers)
        {
            EffectiveKey = effectiveKey;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set once in the constructor and read-only afterwards; it can be a different object from
        /// the base key.
        /// </summary>
        public T EffectiveKey { get; }

        #endregion
    }
}
