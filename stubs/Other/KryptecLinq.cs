// Stand-in for the Kryptec.Linq helper library (no registry serves it): written from the plug-in's one caller.
using System.Collections.Generic;

namespace Kryptec.Linq
{
    public static class EnumerableExtensions
    {
        /// <summary>The items' text forms joined by the separator, for debug output.</summary>
        public static string GetDebugString<T>(this IEnumerable<T> items, string separator)
        {
            return items == null ? string.Empty : string.Join(separator, items);
        }
    }
}
