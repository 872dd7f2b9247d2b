/*
 * Collects the property with a given key from each data set and skips sets that return the default
 * value for it.
 */
using BradeLia.Data;

using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Extensions
{
    public static class ItemDataSetExtensions
    {
        internal static IEnumerable<ItemProperty> GetProperties(this IEnumerable<ItemDataSet> itemDataSets, string key)
        {
            return itemDataSets.Select(x => x.GetProperty(key)).Where(x => x != default);
        }
    }
}
