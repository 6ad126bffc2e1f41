/*
 * Pairs a language's display name with its code for a layout. The code is required, while the name
 * is stored unchecked and may be null or blank.
 */
namespace Briteza.Keyboard.Core.Model.Entities.Layout
{
    using System;

    /// <inheritdoc />
    internal class LayoutLanguage : ILayoutLanguage
    {
        /// <param name="name">
        ///     <see cref="ILayoutLanguage" /> name.
        /// </param>
        /// <param name="code">
        ///     <see cref="ILayoutLanguage" /> code.
        /// </param>
        internal LayoutLanguage(String name, String code)
        {
            // A null, empty or whitespace-only code fails here with an ArgumentException that
            // names the code parameter.
            if (String.IsNullOrWhiteSpace(code))
            {
                throw new ArgumentException("Invalid language code!", nameof(code));
            }

            this.Name = name;
            this.Code = code;
        }

        /// <inheritdoc />
        public String Name { get; }

        /// <inheritdoc />
        public String Code { get; }

        #region Overrides of Object

        /// <inheritdoc />
        public override String ToString() => $"{nameof(this.Name)}: {this.Name}, {nameof(this.Code)}: {this.Code}";

        #endregion
    }
}
