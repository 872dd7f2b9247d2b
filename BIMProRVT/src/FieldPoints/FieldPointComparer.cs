using System.Collections.Generic;

namespace FieldPoints
{
    /// <summary>
    /// Two report points are the same point when they have the same element id.
    /// </summary>
    public class FieldPointComparer : IEqualityComparer<IFieldPoint>
    {
        public bool Equals(IFieldPoint x, IFieldPoint y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return x.ID == y.ID;
        }

        public int GetHashCode(IFieldPoint obj) => obj.ID.GetHashCode();
    }
}
