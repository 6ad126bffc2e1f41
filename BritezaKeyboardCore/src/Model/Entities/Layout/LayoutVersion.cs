/*
 * Wraps a positive version number for a layout and prints it with one decimal place.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout
{
    using System;
    using System.Globalization;

    /// <inheritdoc />
    internal class LayoutVersion : ILayoutVersion
    {
        /// <param name="number">
        ///     <see cref="ILayoutVersion" /> number.
        /// </param>
        internal LayoutVersion(Double number)
        {
            // Zero and negative numbers are rejected. The stored value is printed with the
            // invariant culture and format F1, so 2 becomes "Number: 2.0" regardless of locale.
            if (number <= 0.0)
            {
                throw new ArgumentException("Invalid version number!", nameof(number));
            }

            this.Number = number;
        }

        /// <inheritdoc />
        public Double Number { get; }

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString() => "Number: " + this.Number.ToString("F1", CultureInfo.InvariantCulture);

        #endregion
    }
}
