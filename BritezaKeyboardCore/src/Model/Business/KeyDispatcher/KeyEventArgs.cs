/*
 * Carries a key of type T together with the modifier state that goes with it, both set once in the
 * constructor and read-only afterward.
 */
using System;

namespace Briteza.Keyboard.Core.Model.Business.KeyDispatcher
{
    public class KeyEventArgs<T> : EventArgs where T: Entities.Layout.Keys.IKey
    {
        public KeyEventArgs(T key, Entities.Modifiers.ModifierState modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public T Key { get; }

        public Entities.Modifiers.ModifierState Modifiers { get; }
    }
}
