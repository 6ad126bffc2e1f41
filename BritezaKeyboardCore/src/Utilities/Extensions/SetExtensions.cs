/*
 * Enumerates every non-empty subset of a set, ordered by size. An empty set yields nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briteza.Keyboard.Core.Utilities.Extensions
{
	internal static class SetExtensions
	{
		internal static IEnumerable<ISet<T>> GenerateSubsets<T>(this ISet<T> set)
		{
			var array = set.ToArray();

			var n = set.Count;
			var num = (int)Math.Pow(2, n);
			var subsets = new List<ISet<T>>();

			// Bit j of i selects element j, and starting at 1 skips the empty subset. Because i
			// stays below 2^n, bit n is never set, so the j == n pass adds nothing.
			for (var i = 1; i < num; i++)
			{
				var actualSubset = new HashSet<T>();
				for (var j = 0; j <= n; j++)
				{
					var result = i >> j & 1;

					if (result == 1)
					{
						actualSubset.Add(array[j]);
					}
				}
				subsets.Add(actualSubset);
			}

			return subsets.OrderBy(s => s.Count);
		}
	}
}
