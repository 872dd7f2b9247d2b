/*
 * Orders corrupted-hanger view models by their numeric name arrays, comparing them element by
 * element and then by length, with the sign set by a sort direction fixed at construction. The
 * non-generic overload checks both arguments' types and passes them to the typed one, so the
 * comparer also works where only IComparer is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DirectShapeControl.UI.ViewModel.HealthCheck;

namespace DirectShapeControl.Model.Comparers.CorruptedHanger
{
    internal class CorruptedHangerViewModelNumericComparer : IComparer<CorruptedHangerViewModel>, IComparer
    {
        private readonly ListSortDirection _direction;

        internal CorruptedHangerViewModelNumericComparer(
            ListSortDirection direction =
                ListSortDirection.Descending)
        {
            _direction = direction;
        }

        public int Compare(CorruptedHangerViewModel x, CorruptedHangerViewModel y)
        {
            double[] xParseName = x.NumericalName;
            double[] yParseName = y.NumericalName;

            int result = 0;
            // Only the shared prefix is scanned, and the first differing element decides: [1, 2]
            // against [1, 3] gives -1 at index 1.
            for (int i = 0; i < Math.Min(xParseName.Length, yParseName.Length); i++)
            {
                if (xParseName[i] > yParseName[i])
                {
                    result = 1;
                    break;
                }

                if (xParseName[i] < yParseName[i])
                {
                    result = -1;
                    break;
                }
            }

            if (result == 0)
            {
                // When the shared prefix matches, the shorter array sorts first: [1, 2] against
                // [1, 2, 0] gives -1.
                result = xParseName.Length.CompareTo(yParseName.Length);
            }

            // Descending, the default, keeps the raw result, and any other direction negates it.
            return _direction == ListSortDirection.Descending ? result : -result;
        }

        /// <summary>
        /// Method to comparing <see cref="CorruptedHangerViewModel"/>
        /// </summary>
        /// <param name="x"> The first <see cref="CorruptedHangerViewModel"/> </param>
        /// <param name="y"> The second <see cref="CorruptedHangerViewModel"/> </param>
        /// <returns> Relation between two objects </returns>
        public int Compare(object x, object y)
        {
            // A null or any other type in either argument fails the pattern match and throws.
            if (!(x is CorruptedHangerViewModel xCorruptedHanger) ||
                !(y is CorruptedHangerViewModel yCorruptedHanger))
            {
                throw new NotSupportedException(nameof(CorruptedHangerViewModelNumericComparer) +
                                                    " support only " + nameof(CorruptedHangerViewModel) + " types.");
            }

            return Compare(xCorruptedHanger, yCorruptedHanger);
        }
    }
}
