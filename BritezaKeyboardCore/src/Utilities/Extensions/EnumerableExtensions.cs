using System.Collections.Generic;
using System.Linq;

namespace Briteza.Keyboard.Core.Utilities.Extensions
{
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// True when no two items are equal by the items' own equality.
        /// </summary>
        internal static bool AllItemsAreUnique<T>(this IEnumerable<T> items)
        {
            var list = items.ToList();
            return list.Distinct().Count() == list.Count;
        }
    }
}
