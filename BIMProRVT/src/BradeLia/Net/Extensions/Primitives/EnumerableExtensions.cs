using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Net.Extensions.Primitives
{
    /// <summary>
    /// In-place operations on lists.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Adds to <paramref name="list"/>, in place, the items of <paramref name="other"/> it does not hold yet.
        /// </summary>
        public static void JoinList<T>(this List<T> list, IEnumerable<T> other)
        {
            if (list == null || other == null)
            {
                return;
            }

            foreach (var item in other.ToList())
            {
                if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// The shared value when all the flags agree, otherwise (or when there are none) null.
        /// </summary>
        public static bool? GetNullableBoolValue(this List<bool> values)
        {
            var distinct = values?.Distinct().ToList();
            return distinct?.Count == 1 ? distinct[0] : (bool?)null;
        }
    }
}
