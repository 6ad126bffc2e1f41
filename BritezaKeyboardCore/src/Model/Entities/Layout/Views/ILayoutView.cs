/*
 * Contract for one view of a layout, which exposes its key elements both all together and split
 * into text, command and prediction keys. Its grouping tree refers to keys by string, since the
 * groups are typed IGroup<string>.
 */
using System.Collections.Generic;
using Briteza.Keyboard.Core.Model.Entities.Layout.Elements;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Command;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Prediction;
using Briteza.Keyboard.Core.Model.Entities.Layout.Keys.Text;

namespace Briteza.Keyboard.Core.Model.Entities.Layout.Views
{
    internal interface ILayoutView
    {
        #region Properties

        string Id { get; }

        IEnumerable<IKeyElement<IKey>> KeyElements { get; }

        IEnumerable<IKeyElement<ITextKey>> TextKeyElements { get; }

        IEnumerable<IKeyElement<ICommandKey>> CommandKeyElements { get; }

        IEnumerable<IKeyElement<IPredictionKey>> PredictionKeyElements { get; }

        IEnumerable<IGroup<string>> Groups { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Typed lookup of one element by key id, in the same way as ILayout.GetKey.
        /// </summary>
        IKeyElement<T> GetKeyElement<T>(string id) where T : IKey;

        #endregion
    }
}
