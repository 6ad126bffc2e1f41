namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    public interface IToggleKey : IKey
    {
        #region Properties

        /// <summary>
        /// Indicates whether the key toggles a function on or off
        /// </summary>
        bool Toggles { get; }

        #endregion
    }
}
