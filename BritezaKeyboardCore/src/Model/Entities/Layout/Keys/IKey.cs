namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys
{
    public interface IKey
    {
        #region Properties

        /// <summary>
        /// A unique id for this key
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The label of the key to be shown on the keyboard's user interface
        /// </summary>
        string Label { get; }

        /// <summary>
        /// The resource id of an icon of the key to be shown on the keyboard's user interface
        /// </summary>
        string Icon { get; }

        /// <summary>
        /// The id of a style that is to be used for this key
        /// </summary>
        string Style { get; }

        #endregion
    }
}
