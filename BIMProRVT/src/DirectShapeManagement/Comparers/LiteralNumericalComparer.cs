/*
 * Sorts objects by a literal comparison first and uses a numeric comparison only when the literal
 * one reports a tie. The sign is then flipped for a descending sort.
 */
using ObroLix.Spools.Views;
using System.Collections;
using System.ComponentModel;

namespace DirectShapeManagement.Comparers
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
            var compare = MakeComparison(x, y);

            // Modify the direction
            return direction == ListSortDirection.Ascending ? compare : -compare;
        }

        /// <summary>
        /// Both inner comparers are built as Descending. For an Ascending outer direction, their
        /// result passes through unchanged, and a tie in both gives 0.
        /// </summary>
        private int MakeComparison(object x, object y)
        {
            var literalComparer = new LiteralComparer(ListSortDirection.Descending);
            var compare = literalComparer.Compare(x, y);
            if (compare != 0)
            {
                return compare;
            }

            var numericComparer = new NumericComparer(ListSortDirection.Descending);
            compare = numericComparer.Compare(x, y);
            
            return compare;
        }
    }
}
