namespace Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Prediction
{
    using System;

    /// <inheritdoc />
    internal class PredictionKey : Key, IPredictionKey
    {
        /// <inheritdoc />
        /// <param name="id">
        ///     <see cref="Key.Id" />
        /// </param>
        /// <param name="order">
        ///     Key's <see cref="IPredictionKey" /> order in <see cref="IKey" /> collection.
        /// </param>
        /// <param name="label">
        ///     <see cref="IKey" /> label.
        /// </param>
        /// <param name="icon">
        ///     <see cref="Key.Icon" />
        /// </param>
        /// <param name="style">
        ///     <see cref="Key.Style" />
        /// </param>
        internal PredictionKey(string id, int order, string label, string icon, string style)
            : base(id, label, icon, style)
        {
            // The order is stored unchecked, and negatives and duplicates are accepted.
            this.Order = order;
        }

        /// <inheritdoc />
        internal PredictionKey(IKey key, int order)
            : this(key.Id, order, key.Label, key.Icon, key.Style)
        {
        }

        #region Implementation of IPredictionKey

        /// <inheritdoc />
        public int Order { get; }

        /// <inheritdoc />
        public string Prediction { get; private set; }

        /// <inheritdoc />
        public void UpdatePrediction(string prediction)
        {
            // The prediction and the visible label are set together, so the key always shows its
            // latest prediction. A null prediction clears both.
            this.Label = this.Prediction = prediction;
        }

        #endregion

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString() => $"{base.ToString()}, {nameof(this.Order)}: {this.Order}, {nameof(this.Prediction)}: {this.Prediction}";

        #endregion
    }
}
