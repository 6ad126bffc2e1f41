/*
 * Contract for a whole keyboard layout, giving its grid dimensions, the keys it defines and the
 * views that arrange them, with lookups by id or by key type.
 */
using System.Collections.Generic;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Views;

namespace Briteza.Keyboard.Core.Model.Entities.Layout
{
    internal interface ILayout
    {
        #region Properties

        string Id { get; }

        ILayoutVersion Version { get; }

        ILayoutLanguage Language { get; }

        int Rows { get; }

        int Columns { get; }

        IEnumerable<IKey> Keys { get; }

        IEnumerable<ILayoutView> Views { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The type argument sets the key type that the lookup by id returns.
        /// </summary>
        T GetKey<T>(string id) where T : IKey;

        IEnumerable<T> GetKeys<T>() where T : IKey;

        ILayoutView GetView(string id);

        #endregion
    }
}
