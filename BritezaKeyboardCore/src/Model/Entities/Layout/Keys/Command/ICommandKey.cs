using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command
{
    /// <summary>
    /// A command key can carry labels per modifier and can also toggle.
    /// </summary>
    public interface ICommandKey : IModifiableKey, IToggleKey
    {
        #region Properties

        /// <summary>
        /// A command that is to be executed when this key is triggered
        /// </summary>
        string Command { get; }

        #endregion
    }
}
