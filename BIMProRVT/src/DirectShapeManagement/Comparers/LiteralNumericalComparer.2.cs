using ObroLix.Spools.Views;
using System.Collections;
using System.ComponentModel;

namespace DirectShapeManagement.Comparers
{
    /// <summary>
    /// Class responsible to compare items.
    /// </summary>
    public class LiteralNumericalComparer : IComparer
    {
        #region Fields
        /// <summary>
        /// Direction of the sort.
        /// </summary>
        private readonly ListSortDirection direction;
        #endregion
        #region Constructor
        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="direction">Direction of the sort</param>
        public LiteralNumericalComparer(ListSortDirection direction = ListSortDirection.Ascending)
        {
            this.direction = direction;
        }
        #endregion

        #region Methods
        /// <inheritdoc />
        public int Compare(object? x, object? y)
        {
            // Because of the negation, the inner descending comparers end up ascending overall
            // when this comparer is built as Ascending.
            var comparisonResult = MakeComparison(x, y);
            return direction == ListSortDirection.Ascending ? comparisonResult : -comparisonResult;
        }

        /// <summary>
        /// Compares the items using just LiteralsComparer later Numeric comparer.
        /// </summary>
        /// <param name="x"><see cref="object"/> first item to compare.</param>
        /// <param name="y"><see cref="object"/> second item to compare.</param>
        /// <returns>The comparison result.</returns>
        private int MakeComparison(object? x, object? y)
        {
            // The literal comparison decides first; the numeric comparer runs only as a tiebreak
            // when the literal parts compare equal. A new comparer is made on every call.
            int xComparisonResult = new LiteralComparer(ListSortDirection.Descending).Compare(x, y);
            if (xComparisonResult != 0)
            {
                return xComparisonResult;
            }

            NumericComparer numericComparer = new(ListSortDirection.Descending);
            return numericComparer.Compare(x, y);
        }
        #endregion
    }
}
