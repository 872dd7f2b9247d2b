/*
 * Builds one comma-separated run of exactly the requested number of slots. Slots beyond the
 * element list pass default(T) to the callback so the column layout stays fixed, which means the
 * callback must accept null.
 */
using DirectShapeManagement.Models;
using HangerWorksPro_Revit.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeManagement.Utils
{
    public static class CSVExportUtils
    {
        public static string FormValues<T>(int estimatedHeadersNum, BillOfMaterialItem<T> elements, Func<T, string> func) where T : HangerWorksPro_Revit.Settings.HangerManagerCountable
        {
            return FormValues(estimatedHeadersNum, elements.Items, func);
        }

        public static string FormValues<T>(int estimatedHeadersNum, IEnumerable<T> elements, Func<T, string> func)
        {
            string csvStr = "";
            for (int i = 0; i < estimatedHeadersNum; i++)
            {
                T element = elements.ElementAtOrDefault(i);
                string elementValues = func(element);
                // Zero slots give an empty string. While the text built so far is empty, the next
                // value is taken without a leading comma.
                csvStr = String.IsNullOrEmpty(csvStr) ? elementValues : String.Join(",", csvStr, elementValues);
            }

            return csvStr;
        }
    }
}
