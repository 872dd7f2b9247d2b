/*
 * Removes per-element graphic overrides in the active view, both from the elements returned by the
 * selection helper and from their dependent elements in the disallowed-traversal categories.
 * GetResult first checks for elements, then the private static stripColors wraps Strip in one
 * transaction. Strip opens no transaction of its own, so any other caller must already have one
 * open.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Extensions;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using Revit_Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace Spooling_Revit.Coloring
{
    class StripColors : IGetsRevitResult
    {
        private UIDocument UIDocument { get; }
        public Result GetResult()
        {
            return stripColors();
        }
        public StripColors(UIDocument uiDoc)
        {
            this.UIDocument = uiDoc;
        }

        private Result stripColors()
        {
            var elements = Selections.GetSelectedOrActiveViewElements(this.UIDocument, true, false); //Be Careful what you pair for Filters here, Design wise

            // An empty set shows a message but still returns Succeeded, not Cancelled.
            if (elements.Count == 0)
            {
                TaskDialog.Show("No Valid Elements", "No Valid Elements in Selection or View.  Adjust your Selection or Active View and try again.");
                return Result.Succeeded;
            }

            // The list of ids this returns is ignored here.
            stripColors(UIDocument.Document, UIDocument.ActiveView, elements);

            return Result.Succeeded;

        }

        /// <summary>
        /// On success this returns the ids whose overrides were reset; on any exception it rolls
        /// back, logs the error and returns null.
        /// </summary>
        private static List<ElementId> stripColors(Document doc, View view, List<Autodesk.Revit.DB.Element> elements)
        {
            List<ElementId> returnIDs = new List<ElementId>();
            using (var t = new Transaction(doc, "Strip Colors"))
            {
                t.Start();
                try
                {
                    returnIDs = Spooling_Revit.Coloring.StripColors.Strip(view, elements);
                    t.Commit();
                    return returnIDs;
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    returnIDs = null;
                    Log.Instance.Error(ex);
                    return returnIDs;
                }
            }

        }


        public static List<ElementId> Strip(View view, List<Autodesk.Revit.DB.Element> elements)
        {
            var strippedElementIdsAndDependents = new List<ElementId>();
            // If the view does not allow overrides, nothing changes and an empty list is returned.
            if (view.AreGraphicsOverridesAllowed()) //Can we do this the the view?
            {
                // A default OverrideGraphicSettings carries no overrides, so applying it resets
                // the element to the view's normal graphics.
                var emptySettings = new OverrideGraphicSettings();

                // Each category id is cast to BuiltInCategory and given its own category filter,
                // and the filters are OR-ed so that a dependent in any listed category qualifies.
                var qualifierFilter = new LogicalOrFilter(BradeLia.Revit.ElementDistillation.ConnectorData_Revit.DisallowedTraversalCategoryIds.Select(category => new ElementCategoryFilter((BuiltInCategory)category) as ElementFilter).ToList());
                foreach (var element in elements)
                {

                    if (element == null || !element.IsValidObject) continue; //We might have deleted this element

                    // An id can be added more than once when elements share dependents; applying
                    // the same empty settings twice has the same effect as once.
                    element.GetDependentElements(qualifierFilter).ToList().ForEach(eleId => strippedElementIdsAndDependents.Add(eleId));

                    strippedElementIdsAndDependents.Add(element.Id);
                }

                // Overrides are applied only after all ids have been collected, so the dependent
                // search runs while the original overrides are still in place.
                strippedElementIdsAndDependents.ForEach(eleId => view.SetElementOverrides(eleId, emptySettings));

            }

            return strippedElementIdsAndDependents;
        }

    }
}
