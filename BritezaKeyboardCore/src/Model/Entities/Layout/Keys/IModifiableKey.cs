using System.Collections.Generic;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    public interface IModifiableKey : IKey
    {
        #region Properties

        /// <summary>
        /// A dictionary of modifier state and key label pairs that is use to
        /// display a key's effective labels based on the current modifier state
        /// </summary>
        IReadOnlyDictionary<Modifiers, string> Modifiers { get; }

        #endregion
    }
}
