using System.Collections.Generic;

namespace Elements
{
    /// <summary>
    /// Two elements are equal when their Ids are equal; two nulls are equal.
    /// </summary>
    public class BIMProElementIdEqualityComparer : IEqualityComparer<BIMProElement>
    {
        public bool Equals(BIMProElement x, BIMProElement y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }
            return x.Id == y.Id;
        }

        public int GetHashCode(BIMProElement obj)
        {
            return obj?.Id?.GetHashCode() ?? 0;
        }
    }
}
