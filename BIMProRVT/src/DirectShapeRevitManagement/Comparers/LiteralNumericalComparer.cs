/*
 * Orders objects first with LiteralComparer and, on a tie, with NumericComparer, both built with
 * Descending direction. The combined result is returned unchanged for Ascending and negated for
 * Descending.
 */
using DirectShapeRevitManagement.Comparers;
using ObroLix.Spools.Views;
using System.Collections;
using System.ComponentModel;

namespace DirectShapeRevitManagement.Comparers
{
    public class LiteralNumericalComparer : IComparer
    {
        private readonly ListSortDirection direction;

        public LiteralNumericalComparer(ListSortDirection direction = ListSortDirection.Ascending)
        {
            this.direction = direction;
        }

        public int Compare(object x, object y)
        {
            var comparison = this.MakeComparison(x, y);

            return this.direction == ListSortDirection.Ascending ? comparison : -comparison;
        }

        private int MakeComparison(object x, object y)
        {
            var index1 = new LiteralComparer(ListSortDirection.Descending).Compare(x, y);

            // A zero literal result is a tie, and only then is the numeric comparison used.
            if (index1 != default)
            {
                return index1;
            }

            var comparer = new NumericComparer(ListSortDirection.Descending);
            return comparer.Compare(x, y);
        }
    }
}
