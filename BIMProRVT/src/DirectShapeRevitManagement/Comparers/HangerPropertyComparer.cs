/*
 * Sorts HangerParameter_ViewModel items by one named property of their ReportHeader, looked up by
 * reflection. Values that both parse as lengths are compared numerically; all other values fall
 * back to the default comparer. The direction setting decides whether that result is returned as
 * is or negated.
 */
using DirectShapeManagement.Models;
using DirectShapeParameters;
using BradeLia.Maths.Units;
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;

namespace DirectShapeRevitManagement.Comparers
{
    internal class HangerPropertyComparer : IComparer
    {
        private readonly string propertyName;
        private readonly ListSortDirection direction;

        public HangerPropertyComparer(string propertyName, ListSortDirection direction = ListSortDirection.Descending)
        {
            this.propertyName = propertyName;
            this.direction = direction;
        }

        public int Compare(object x, object y)
        {
            // Both arguments must be HangerParameter_ViewModel; the as cast yields null otherwise
            // and the property access then throws.
            ReportHeader headerX = (x as HangerParameter_ViewModel).ReportHeader;
            ReportHeader headerY = (y as HangerParameter_ViewModel).ReportHeader;

            // Looked up again on every comparison; the name must match a public ReportHeader
            // property, or prop is null and GetValue throws.
            PropertyInfo prop = typeof(ReportHeader).GetProperty(propertyName);

            object valueX = prop.GetValue(headerX, null);
            object valueY = prop.GetValue(headerY, null);

            int result;

            // The branch is chosen from both values: when both texts parse as lengths, they are
            // compared by value, so "10'" sorts below "2'-6"" by value rather than by characters.
            if (valueX is string strX && Length.IsLength(strX) && valueY is string strY && Length.IsLength(strY))
            {
                Length lengthX = new Length(strX);
                Length lengthY = new Length(strY);

                result = lengthX.Value.CompareTo(lengthY.Value);
            }
            else
            {
                // Mixed or non-length values, including a length string beside a plain string, are
                // compared by Comparer.Default.
                result = Comparer.Default.Compare(valueX, valueY);
            }

            // The result is returned unchanged for Descending and negated for any other direction.
            return direction == ListSortDirection.Descending ? result : -result;
        }
    }
}
