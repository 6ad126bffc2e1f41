namespace Briteza.Keyboard.Core.Model.Entities.Modifiers
{
    using System;
    using System.Linq;

    using Utilities.Extensions;

    using Layout.Keys;

    using Utilities;

    /// <summary>
    ///     Keyboard <see cref="Modifiers" /> state.
    /// </summary>
    public class ModifierState
    {
        /// <summary>
        ///     Control modifier state.
        /// </summary>
        public Boolean Ctrl
        {
            get;
            internal set;
        }

        /// <summary>
        ///     Alt modifier state.
        /// </summary>
        public Boolean Alt
        {
            get;
            internal set;
        }

        /// <summary>
        ///     AltGr modifier state.
        /// </summary>
        public Boolean AltGr
        {
            get;
            internal set;
        }

        /// <summary>
        ///     Shift modifier state.
        /// </summary>
        public Boolean Shift
        {
            get;
            internal set;
        }

        /// <summary>
        ///     Caps lock modifier state.
        /// </summary>
        public Boolean CapsLock
        {
            get;
            internal set;
        }

        /// <summary>
        ///     Fn lock modifier state.
        /// </summary>
        public Boolean Fn
        {
            get;
            internal set;
        }

        #region Indexers

        /// <summary>
        ///     Provides <see cref="ModifierState" /> for given <see cref="Modifiers" />.
        /// </summary>
        /// <param name="modifiers">
        ///     <see cref="Modifiers" /> which are being inspected.
        /// </param>
        public Boolean this[Modifiers modifiers]
        {
            get
            {
                // None modifier...
                if (modifiers == Modifiers.None)
                {
                    return false;
                }

                // AsBitwise comes from an extension and folds the six flags into one Modifiers
                // value, so that each requested flag can be tested against it.
                var bitwise = this.AsBitwise();

                // Every non-None flag set in the argument must also be set in this state. For
                // example, asking for Shift | Ctrl gives true only when both are on, and extra
                // active modifiers do not make it false.
                return Enum.GetValues(typeof (Modifiers))
                    .Cast<Modifiers>()
                    // No None...
                    .Where(modifier => modifier != Modifiers.None)
                    // Which Modifiers asks for...
                    .Where(modifier => modifiers.HasFlag(modifier))
                    // ...are all contained in this
                    .All(modifier => bitwise.HasFlag(modifier));
            }
        }

        #endregion

        #region Overrides of Object

        /// <summary>
        ///     Returns the string representation of this <see cref="ModifierState" />.
        /// </summary>
        /// <returns>
        ///     String representation of this <see cref="ModifierState" />.
        /// </returns>
        public override String ToString() =>
            $"Ctrl = {this.Ctrl}, Alt = {this.Alt}, AltGr = {this.AltGr}, Shift = {this.Shift}, CapsLock = {this.CapsLock}, Fn = {this.Fn}";

        #endregion
    }
}
