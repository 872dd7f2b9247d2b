using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ContentManager.Settings;
using BradeLia.Net.Utilities;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyKeyInterpreter;

namespace ContentManager_Revit.BradeLiaFab
{
    /// <summary>
    /// Works out the value a constructed property gives for an element.
    /// </summary>
    internal static class BradeLiaFabPropertyDirector
    {
        /// <summary>
        /// Each item gives its typed text or the element's value of its property (null when the
        /// property is not known or the element lacks it); the operator then sums, multiplies or
        /// joins the values.
        /// </summary>
        internal static object GetOverrideValue(ConstructedProperty constructedProperty, Element element)
        {
            List<object> values = constructedProperty.PropertyItems
                .Select(x => x.IsTextEntry
                    ? x.TextEntry
                    : x.Property?.PropertyKey.GetElementPropertyDefinition()?.GetProperty(element)?.Value)
                .ToList();

            return constructedProperty.Operator.ComputeOperatorValue(values, string.Empty);
        }
    }
}
