/*
 * Builds a new dictionary holding the entries of both. ToDictionary throws when a key appears in
 * both, so the key sets must not overlap.
 */
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Net.Utilities
{
    public static class DictionaryUtils
    {

        public static Dictionary<T, V> Merge<T, V>(this Dictionary<T, V> target, Dictionary<T, V> source)
        {
            return source.Concat(target)
                    .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

    }
}
