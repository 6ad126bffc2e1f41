/*
 * Reports a view's prediction support: how many prediction slots it has, and whether any command
 * key parses as a prediction-scrolling command. Both give zero or false when the view or its list
 * is null.
 */
using System.Linq;
using Briteza.Keyboard.Core.Model.Entities.Layout.Views;

namespace Briteza.Keyboard.Core.Utilities.Extensions
{
    internal static class LayoutViewExtensions
    {
        public static int PredictionSlots(this ILayoutView layoutView) => layoutView?.PredictionKeyElements?.Count() ?? 0;

        public static bool HasPredictionScrollingKeys(this ILayoutView layoutView) => layoutView?.CommandKeyElements?.Any(element => element.Key.AsPredictionScrolling() != Model.Entities.Layout.Keys.PredictionScrolling.None) == true;
    }
}
