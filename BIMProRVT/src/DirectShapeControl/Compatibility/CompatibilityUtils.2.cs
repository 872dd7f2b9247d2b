/*
 * Extension methods that carry values from one set of shared parameters on a DirectShape into
 * another and then delete the source parameters. Each public method turns a dictionary of GUID
 * pairs into two position-aligned parameter lists, with keys as the old side and values as the new
 * side, and passes them to an UpdateParameters overload. RollbackParameters swaps the two lists,
 * so values flow from the value GUIDs back to the key GUIDs. One overload copies text as it is;
 * the other reads a number and writes it as a formatted length. Both modify the document, so the
 * caller must have a transaction open.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Extensions;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.System_Classes.EnumerableExtensions;
using System.Collections.Generic;
using System.Linq;
using System;
using BradeLia.Revit.ElementDistillation;
using Galrinix.Constants;

namespace DirectShapeControl.Compatibility
{
    public static class CompatibilityUtils
    {
        public static void RemoveParameters(this DirectShape directShape, Dictionary<Guid, Guid> parameters)
        {
            Document doc = directShape.Document;
            // get_Parameter yields null for a GUID the shape does not carry. The two lists stay
            // aligned, so index i in both refers to the same dictionary entry.
            List<Parameter> oldParameters = parameters.Select(p => directShape.get_Parameter(p.Key)).ToList();
            List<Parameter> newParameters = parameters.Select(p => directShape.get_Parameter(p.Value)).ToList();
            UpdateParameters(doc, oldParameters, newParameters);
        }

        public static void UpdateToLengthParameters(this DirectShape directShape, Dictionary<Guid, Guid> parameters, LengthUnits lengthUnits)
        {
            Document doc = directShape.Document;
            List<Parameter> oldParameters = parameters.Select(p => directShape.get_Parameter(p.Key)).ToList();
            List<Parameter> newParameters = parameters.Select(p => directShape.get_Parameter(p.Value)).ToList();
            UpdateParameters(doc, oldParameters, newParameters, lengthUnits);
        }

        /// <summary>
        /// Uses the same lists as the other methods but passes them in reverse, so the value-GUID
        /// parameters are the ones read from and deleted.
        /// </summary>
        public static void RollbackParameters(this DirectShape directShape, Dictionary<Guid, Guid> parameters)
        {
            Document doc = directShape.Document;
            List<Parameter> oldParameters = parameters.Select(p => directShape.get_Parameter(p.Key)).ToList();
            List<Parameter> newParameters = parameters.Select(p => directShape.get_Parameter(p.Value)).ToList();
            UpdateParameters(doc, newParameters, oldParameters);
        }

        private static void UpdateParameters(Document document, List<Parameter> oldParameters, List<Parameter> newParameters)
        {
            // Both lists come from the same dictionary, so their counts match. In practice this
            // returns early only for an empty dictionary, leaving the document untouched.
            if (newParameters.IsNullOrEmpty() || oldParameters.IsNullOrEmpty() || oldParameters?.Count != newParameters?.Count)
            {
                return;
            }
            List<ElementId> oldParametersIds = new List<ElementId>();
            for (int i = 0; i < oldParameters.Count; i++)
            {
                Parameter newParameter = newParameters.ElementAtOrDefault(i);
                Parameter oldParameter = oldParameters.ElementAtOrDefault(i);
                if (oldParameter != null)
                {
                    // An old parameter's id is collected even when its new counterpart is missing
                    // or it holds no value, so every old parameter found is deleted.
                    oldParametersIds.Add(oldParameter.Id);
                }
                if (oldParameter != null && newParameter != null && oldParameter.HasValue)
                {
                    // Only parameters that have a value are copied, and the copy goes through
                    // AsString, so the target receives the source's string form.
                    newParameter.Set(oldParameter.AsString());
                }
            }
            document.Delete(oldParametersIds);
        }

        private static void UpdateParameters(Document document, List<Parameter> oldParameters, List<Parameter> newParameters, LengthUnits lengthUnits)
        {
            if (newParameters.IsNullOrEmpty() || oldParameters.IsNullOrEmpty() || oldParameters?.Count != newParameters?.Count)
            {
                return;
            }
            List<ElementId> oldParametersIds = new List<ElementId>();
            for (int i = 0; i < oldParameters.Count; i++)
            {
                Parameter newParameter = newParameters.ElementAtOrDefault(i);
                Parameter oldParameter = oldParameters.ElementAtOrDefault(i);
                if (oldParameter != null)
                {
                    oldParametersIds.Add(oldParameter.Id);
                }
                if (oldParameter != null && newParameter != null && oldParameter.HasValue)
                {
                    // The stored double goes into Length unchanged, and Format renders it in
                    // lengthUnits. Updater 0.0.13 passes FractionalInches, so its target gets the
                    // length as fractional-inch text.
                    var newLength = new Length(oldParameter.AsDouble());
                    string lengthFormated = newLength.Format(lengthUnits);
                    newParameter.Set(lengthFormated);
                }
            }
            document.Delete(oldParametersIds);
        }
    }
}
