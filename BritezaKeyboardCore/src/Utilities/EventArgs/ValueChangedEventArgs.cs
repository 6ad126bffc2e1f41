/*
 * Immutable event payloads whose values are fixed in the constructor. One carries a value's old
 * and new state for change notifications, and the other carries a single value.
 */
using System;

namespace Briteza.Keyboard.Core.Utilities.EventArgs
{
    public class ValueChangedEventArgs<T> : System.EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    public class ValueEventArgs<T> : System.EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
