using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Net.Extensions.Primitives
{
    public static class StringEnumerableExtensions
    {
        /// <summary>
        /// True when <paramref name="values"/> holds <paramref name="value"/> under <paramref name="comparison"/>.
        /// </summary>
        public static bool Contains(this IEnumerable<string> values, string value, StringComparison comparison)
        {
            return values != null && values.Any(p => string.Equals(p, value, comparison));
        }
    }
}
