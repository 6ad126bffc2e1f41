namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Prediction
{
    public interface IPredictionKey : IKey
    {
        #region Properties

        /// <summary>
        /// A generic index value that can be used to determine
        /// the order of the prediction within the available
        /// prediction keys
        /// </summary>
        /// <remarks>
        /// If this value is 0, the prediction key is not bound
        /// to a specific order and will just be filled with
        /// the remaining predictions in the order they are
        /// given.
        /// </remarks>
        int Order { get; }

        /// <summary>
        /// The prediction to display on and insert from this key
        /// </summary>
        string Prediction { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Updates this key's prediction values
        /// </summary>
        void UpdatePrediction(string prediction);

        #endregion
    }
}
