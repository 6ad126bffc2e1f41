using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Text
{
    /// <summary>
    /// A key that enters text and whose label can change with the modifiers.
    /// </summary>
    public interface ITextKey : IModifiableKey
    {
        #region Properties

        /// <summary>
        /// The text of the key, i.e., the actual value of the key
        /// </summary>
        string Text { get; }

        #endregion
    }
}
