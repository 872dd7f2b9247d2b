using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ObroLix.HELPERS;

namespace ObroLix.Spools.Views
{
    class AssemblyDataModelNumericComparer : IComparer<AssemblyDataModel>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;
        internal AssemblyDataModelNumericComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            this._direction = direction;
        }

        /// <summary>
        /// Compares the numeric spool name parts one by one, so [2, 10] sorts after [2, 9] and not
        /// as text. When the shared prefix is equal, the shorter array comes first.
        /// </summary>
        public int Compare(AssemblyDataModel x, AssemblyDataModel y)
        {
            var xNums = x.NumericalSpoolName;
            var yNums = y.NumericalSpoolName;
            var result = 0;
            for (int i = 0; i < Math.Min(xNums.Length, yNums.Length); i++)
            {
                if (xNums[i] > yNums[i])
                {
                    result = 1;
                    break;
                }

                if (xNums[i] < yNums[i])
                {
                    result = -1;
                    break;
                }
            }
            if (result == 0)
            {
                result = xNums.Length.CompareTo(yNums.Length);
            }
            // Descending returns the raw result and every other direction negates it, so
            // Descending puts [2, 9] before [2, 10]. Both comparers use this same rule.
            return _direction == ListSortDirection.Descending ? result : -result;
        }

        /// <summary>
        /// Non-generic overload for sorters that need System.Collections.IComparer. It throws on
        /// null or on any other type instead of guessing an order.
        /// </summary>
        public int Compare(object x, object y)
        {
            var xmodel = x as AssemblyDataModel;
            var ymodel = y as AssemblyDataModel;
            if (xmodel == null || ymodel == null)
            {
                throw new NotSupportedException("AssemblyDataModelNumericComparer support only AssemblyDataModel types.");
            }

            return Compare(xmodel, ymodel);
        }
    }

    public class AssemblyDataModelLiteralComparer : IComparer<AssemblyDataModel>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;
        internal AssemblyDataModelLiteralComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            this._direction = direction;
        }

        public int Compare(AssemblyDataModel x, AssemblyDataModel y)
        {
            // Ordinary string CompareTo, which depends on the current culture. A null
            // LiteralSpoolName on x throws.
            var result = x.LiteralSpoolName.CompareTo(y.LiteralSpoolName);
            return _direction == ListSortDirection.Descending ? result : -result;
        }

        public int Compare(object x, object y)
        {
            var xmodel = x as AssemblyDataModel;
            var ymodel = y as AssemblyDataModel;
            if (xmodel == null || ymodel == null)
            {
                throw new NotSupportedException("AssemblyDataModelLiteralComparer support only AssemblyDataModel types.");
            }

            return Compare(xmodel, ymodel);
        }
    }
}
