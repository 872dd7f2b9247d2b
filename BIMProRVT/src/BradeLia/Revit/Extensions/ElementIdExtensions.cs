/*
 * Reads the numeric value of an ElementId and reinterprets it as a built-in category or parameter
 * enum. The long and enum readers all go through the integer reader, so they share its range.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using System;

namespace BradeLia.Revit.Extensions
{
    public static class ElementIdExtensions
    {
        public static int GetValue_Integer(this ElementId elementId) //Control For Old Versions of Revit - Implimented Back To Revit 2017
        {
            return elementId.IntegerValue;
        }

        public static long GetValue_Long(this ElementId elementId) //Control For Old Versions of Revit - Implimented Back To Revit 2017
        {
            return GetValue_Integer(elementId);
        }

        public static BuiltInCategory GetBuiltInCategory(this ElementId elementId)
        {
            return (BuiltInCategory)(long)GetValue_Integer(elementId);
        }

        public static BuiltInParameter GetBuiltInParameter(this ElementId elementId)
        {
            return (BuiltInParameter)(long)GetValue_Integer(elementId);
        }

        /// <summary>
        /// Narrows a long id to int. When the value falls outside the int range, the overflow is
        /// logged and 0 is returned instead of throwing.
        /// </summary>
        internal static int UseChecked(long elementId)
        {
            int result = 0;
            try
            {
                result = checked((int)elementId);
            }
            catch (OverflowException ex)
            {
                Log.Instance.Error(ex.Message);
            }

            return result;
        }
    }
}
