using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using BradeLia.Net.Extensions.System_Classes;

using BradeLia.Maths.Units;
namespace DirectShapeControl.Compatibility
{
    public static class CompatibilityUtils
    {
        /// <summary>
        /// Each dictionary key is an old parameter GUID and its value is the new GUID. Values are
        /// copied as strings, then the old parameter elements are deleted.
        /// </summary>
        public static void RemoveParameters(this DirectShape directShape, System.Collections.Generic.Dictionary<Guid, Guid> parameters)
        {
            var doc = directShape.Document;

            // get correct parameters that need remove.
            var oldParameters = parameters.Select(p => directShape.get_Parameter(p.Key)).ToList();
            // Both lists follow the same dictionary order, so index i pairs old with new. A
            // missing parameter stays as a null entry and keeps the pairing.
            var newParameters = parameters.Select(p => directShape.get_Parameter(p.Value)).ToList();

            UpdateParameters(doc, oldParameters, newParameters);
        }

        public static void UpdateToLengthParameters(this DirectShape directShape, System.Collections.Generic.Dictionary<Guid, Guid> parameters, LengthUnits lengthUnits)
        {
            var doc = directShape.Document;

            // get correct parameters that need remove.
            var oldParameters = parameters.Select(p => directShape.get_Parameter(p.Key)).ToList();
            var newParameters = parameters.Select(p => directShape.get_Parameter(p.Value)).ToList();

            UpdateParameters(doc, oldParameters, newParameters, lengthUnits);
        }

        public static void RollbackParameters(this DirectShape directShape, System.Collections.Generic.Dictionary<Guid, Guid> parameters)
        {
            var doc = directShape.Document;

            // get correct parameters that need remove.
            var oldParameters = parameters.Select(p => directShape.get_Parameter(p.Key)).ToList();
            var newParameters = parameters.Select(p => directShape.get_Parameter(p.Value)).ToList();

            // The lists are swapped, so values flow from the new parameters back to the old ones,
            // and the new parameters' ids are the ones deleted.
            UpdateParameters(doc, newParameters, oldParameters);
        }

        #region Private methods

        private static void UpdateParameters(Document document,
            System.Collections.Generic.List<Parameter> oldParameters, System.Collections.Generic.List<Parameter> newParameters)
        {
            // if count of new or old parameters is not equal or either parameter list is empty, do nothing.
            if (newParameters.IsNullOrEmpty() || oldParameters.IsNullOrEmpty() ||
                oldParameters?.Count != newParameters?.Count) return;

            var idsForDelete = new System.Collections.Generic.List<ElementId>();

            // update values
            for (var i = 0; i < oldParameters.Count; i++)
            {
                var newParameter = newParameters.ElementAtOrDefault(i);
                var oldParameter = oldParameters.ElementAtOrDefault(i);

                // add old parameter id to list for deletion.
                if (oldParameter != null)
                {
                    // The old parameter is queued for deletion even when there is no new parameter
                    // or no value to copy.
                    idsForDelete.Add(oldParameter.Id);
                }

                // if both parameters is valid, set value of an old parameter. 
                if (oldParameter != null && newParameter != null && oldParameter.HasValue)
                {
                    newParameter.Set(oldParameter.AsString());
                }
            }

            // delete old parameters.
            document.Delete(idsForDelete);
        }

        private static void UpdateParameters(Document document,
            System.Collections.Generic.List<Parameter> oldParameters, System.Collections.Generic.List<Parameter> newParameters, LengthUnits lengthUnits)
        {
            // if count of new or old parameters is not equal or either parameter list is empty, do nothing.
            if (newParameters.IsNullOrEmpty() || oldParameters.IsNullOrEmpty() ||
                oldParameters?.Count != newParameters?.Count) return;

            var idsForDelete = new System.Collections.Generic.List<ElementId>();

            // update values
            for (var i = 0; i < oldParameters.Count; i++)
            {
                var newParameter = newParameters.ElementAtOrDefault(i);
                var oldParameter = oldParameters.ElementAtOrDefault(i);

                // add old parameter id to list for deletion.
                if (oldParameter != null)
                {
                    idsForDelete.Add(oldParameter.Id);
                }

                // if both parameters is valid, set value of an old parameter. 
                if (oldParameter != null && newParameter != null && oldParameter.HasValue)
                {
                    // The raw double is wrapped in Length and written as text formatted in
                    // lengthUnits, so the new parameter receives a string, not a number.
                    var oldValue = new Length(oldParameter.AsDouble());
                    var newValue = oldValue.Format(lengthUnits);

                    newParameter.Set(newValue);
                }
            }

            // delete old parameters.
            document.Delete(idsForDelete);
        }

        #endregion
    }
}
