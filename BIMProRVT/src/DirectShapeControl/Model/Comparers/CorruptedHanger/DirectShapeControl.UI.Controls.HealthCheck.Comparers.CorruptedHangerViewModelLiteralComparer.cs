using DirectShapeControl.UI.ViewModel.HealthCheck;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DirectShapeControl.Model.Comparers.CorruptedHanger
{
    /// <summary>
    /// Compares corrupted hangers by their literal name.
    /// </summary>
    internal class CorruptedHangerViewModelLiteralComparer : IComparer<CorruptedHangerViewModel>, IComparer
    {
        private readonly ListSortDirection _direction;

        /// <summary>
        /// Initializes a new instance of the <see cref="CorruptedHangerViewModelLiteralComparer"/> class.
        /// </summary>
        /// <param name="direction">The sort direction.</param>
        internal CorruptedHangerViewModelLiteralComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            _direction = direction;
        }

        /// <summary>
        /// Compares two corrupted hangers.
        /// </summary>
        /// <param name="x">The first hanger.</param>
        /// <param name="y">The second hanger.</param>
        /// <returns>The comparison result.</returns>
        public int Compare(CorruptedHangerViewModel x, CorruptedHangerViewModel y)
        {
            // Uses the culture-sensitive string CompareTo; a null LiteralName on x throws.
            int result = x.LiteralName.CompareTo(y.LiteralName);
            // Descending returns the natural order and ascending reverses it, matching the
            // combined comparer.
            return _direction == ListSortDirection.Descending ? result : -result;
        }

        /// <summary>
        /// Compares two objects.
        /// </summary>
        /// <param name="x">The first object.</param>
        /// <param name="y">The second object.</param>
        /// <returns>The comparison result.</returns>
        public int Compare(object x, object y)
        {
            var first = x as CorruptedHangerViewModel;
            var second = y as CorruptedHangerViewModel;

            // Nulls and other types are both rejected, so this never compares mixed items.
            if (first == null || second == null)
            {
                throw new NotSupportedException("CorruptedHangerViewModelLiteralComparer support only CorruptedHangerViewModel types.");
            }

            return Compare(first, second);
        }
    }
}
