using DirectShapeControl.UI.ViewModel.HealthCheck;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DirectShapeControl.Model.Comparers.CorruptedHanger
{
    /// <summary>
    /// Compares corrupted hangers by their numeric name, then by literal name and at last numerically.
    /// </summary>
    internal class CorruptedHangerViewModelComparer : IComparer<CorruptedHangerViewModel>, IComparer
    {
        private readonly ListSortDirection _direction;

        /// <summary>
        /// Initializes a new instance of the <see cref="CorruptedHangerViewModelComparer"/> class.
        /// </summary>
        /// <param name="direction">The sort direction.</param>
        internal CorruptedHangerViewModelComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            _direction = direction;
        }

        /// <summary>
        /// Compares two objects.
        /// </summary>
        /// <param name="x">The first object.</param>
        /// <param name="y">The second object.</param>
        /// <returns>The comparison result.</returns>
        public int Compare(object x, object y)
        {
            // Throws for any non-hanger first argument or for arguments of different types,
            // including a null second argument.
            if (!(x is CorruptedHangerViewModel) || x.GetType() != y.GetType())
            {
                throw new NotSupportedException("This comparer supports " + typeof(CorruptedHangerViewModel).Name + " type");
            }

            return Compare((CorruptedHangerViewModel)x, (CorruptedHangerViewModel)y);
        }

        /// <summary>
        /// Compares two corrupted hangers.
        /// </summary>
        /// <param name="x">The first hanger.</param>
        /// <param name="y">The second hanger.</param>
        /// <returns>The comparison result.</returns>
        public int Compare(CorruptedHangerViewModel x, CorruptedHangerViewModel y)
        {
            // Numeric names are compared as numbers first, so "10" sorts after "9"; names that do
            // not both parse fall through to the literal comparison.
            if (double.TryParse(x.Name, out double xNumber) && double.TryParse(y.Name, out double yNumber))
            {
                int numberResult = xNumber.CompareTo(yNumber);
                if (numberResult != 0)
                {
                    // Descending keeps the natural order and ascending reverses it, the same
                    // convention as the other comparers.
                    return _direction == ListSortDirection.Descending ? numberResult : -numberResult;
                }
            }

            int literalResult = CompareLiteral(x, y);
            if (literalResult != 0)
            {
                return literalResult;
            }

            // Used only when the number and the literal name tie.
            var numericComparer = new CorruptedHangerViewModelNumericComparer(_direction);
            return numericComparer.Compare(x, y);
        }

        /// <summary>
        /// Compares two corrupted hangers by their literal name.
        /// </summary>
        /// <param name="x">The first hanger.</param>
        /// <param name="y">The second hanger.</param>
        /// <returns>The comparison result.</returns>
        private int CompareLiteral(CorruptedHangerViewModel x, CorruptedHangerViewModel y)
        {
            var literalComparer = new CorruptedHangerViewModelLiteralComparer(_direction);
            return literalComparer.Compare(x, y);
        }
    }
}
