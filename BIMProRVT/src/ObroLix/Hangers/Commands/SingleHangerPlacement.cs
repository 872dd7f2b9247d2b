/*
 * Places hangers one at a time at points the user picks on fabrication straights. RunMethod sets
 * up the engine's selection and builds a pick filter limited to it, asking the user to pick
 * elements first when nothing is selected. It ghosts those elements and takes a first point pick.
 * If that pick succeeds, placeHanger shows the engine dialog once, then loops: it places a hanger
 * at each picked point and picks again until a pick returns nothing. pickElement writes the shared
 * singleHangerPoint and pickedStraight fields that the loop reads, and ghosting is reset once the
 * loop ends.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.VectorMath;
using ObroLix.HELPERS;

namespace ObroLix.Hangers.Commands
{
    public class SingleHangerPlacement
    {
        private IBradeliaCommand_Revit Command;
        private UIDocument ActiveUIDoc => Command.ActiveUIDoc;
        private Autodesk.Revit.DB.View ActiveView => Command.ActiveView;
        private SingleHangerPlacementFilter singleHangerPlacementFilter { get; set; }
        private ElementId pickedStraight { get; set; }
        /// <summary>
        /// Set by pickElement and null after a cancelled or failed pick, which is the loop's stop
        /// condition.
        /// </summary>
        private XYZ singleHangerPoint { get; set; }
        private HangerPlacementEngine HangerEngine { get; set; }

        public SingleHangerPlacement(IBradeliaCommand_Revit command)
        {
            Command = command;
            HangerEngine = new HangerPlacementEngine(true);
        }

        internal Result SetPickFilter()
        {
            if (HangerEngine.UserSelection.Any())
            {
                singleHangerPlacementFilter = new SingleHangerPlacementFilter(HangerEngine.UserSelection);
            }
            else
            {
                // A filter built with an empty id list accepts any element in the allowed
                // categories, because AllowElement then skips the id check.
                var pickedElements = ElementSelections.PickObjects_Safe(ActiveUIDoc.Selection, ObjectType.Element, new SingleHangerPlacementFilter(new List<ElementId>()), "Pick Elements to place Hangers on");
                if (!pickedElements.Any()) return Result.Cancelled;
                // The picked ids become the engine's selection, so later filtering and ghosting
                // use the same set.
                HangerEngine.UserSelection = pickedElements.Select(x => x.ElementId).ToList();
                singleHangerPlacementFilter = new SingleHangerPlacementFilter(HangerEngine.UserSelection);
            }
            return Result.Succeeded;
        }

        private bool pickElement()
        {
            // A cancelled pick yields null, which sets both fields to null.
            var pick = ElementSelections.PickObject_Safe(ActiveUIDoc.Selection, ObjectType.PointOnElement, singleHangerPlacementFilter);
            var validPick = pick != null;
            singleHangerPoint = pick?.GlobalPoint;
            pickedStraight = pick?.ElementId;
            return validPick;
        }

        internal Result RunMethod()
        {
            //Initial selection and check if vaild
            if (HangerEngine.GetInitialSelectionSetup(ActiveUIDoc) == Result.Cancelled) return Result.Cancelled;

            //Pick Filter Setup
            if (SetPickFilter() == Result.Cancelled) return Result.Cancelled;

            //Set View Controller
            var viewController = new ViewController(ActiveUIDoc, ActiveUIDoc.ActiveGraphicalView);

            // Ghosts the selected elements while picking; the reset after placement runs whether
            // or not a point was picked.
            viewController.VisibilityGhost(HangerEngine.UserSelection.ToList());

            //Pick Single Hanger location
            Result pickResult = pickElement() ? placeHanger() : Result.Cancelled;
            viewController.ResetGhost();
            return pickResult;
        }
        private Result placeHanger()
        {
            //Dialog
            var result = HangerEngine.BuildDataModel(Command);
            if (result == Result.Cancelled) return result;
            if (HangerEngine.DataModel.IsSaveAndClose) return result;

            //Loop until the pick is cancelled
            while (singleHangerPoint != null)
            {
                // Each pass uses the most recent picked point and straight.
                HangerEngine.HangerPlacement(Command, singleHangerPoint, pickedStraight);
                ActiveUIDoc.Selection.SetElementIds(HangerEngine.StraightsToProcess.Select(x => x.Element.Id).ToList());
                // The return value is not needed here, because the while condition checks
                // singleHangerPoint, which a failed pick sets to null.
                pickElement();
            }
            return Result.Succeeded;
        }
    }

    /// <summary>Selects Hanger Straights</summary>
    internal class SingleHangerPlacementFilter : ISelectionFilter
    {
        private HashSet<ElementId> _allowedIds;
        public SingleHangerPlacementFilter(IEnumerable<ElementId> allowedIds)
        {
            _allowedIds = new HashSet<ElementId>(allowedIds);
        }

        public bool AllowElement(Element elem)
        {
            HashSet<BuiltInCategory> allowedCategories = new HashSet<BuiltInCategory> { BuiltInCategory.OST_FabricationPipeworkTags, BuiltInCategory.OST_FabricationDuctworkTags, BuiltInCategory.OST_FabricationPipework, BuiltInCategory.OST_FabricationDuctwork };
            // With no allowed ids, only the category is checked; a null category is always
            // rejected.
            if (_allowedIds.Count == 0) return elem.Category != null && allowedCategories.Contains((BuiltInCategory)elem.Category.Id.GetValue_Integer());
            // Otherwise the element must be in one of the allowed categories, which include the
            // fabrication tag categories, and also in the allowed id set.
            return elem.Category != null && allowedCategories.Contains((BuiltInCategory)elem.Category.Id.GetValue_Integer()) && _allowedIds.Contains(elem.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference is accepted, so all filtering happens at the element level in
            // AllowElement.
            return true;
        }
    }
}
