/*
 * Handles the picking for the rotation tool: a single pick for the source element, which is then
 * highlighted, and a multi-select options bar for the targets. The remembered source id lets the
 * target step and Dispose reset that highlight. The single pick and Dispose both clear the current
 * selection so that earlier choices aren't carried into the next step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.HELPERS.UI;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProductivityTools_Revit.MatchRotation
{
    internal class MatchRotationSelectionMode : IDisposable
    {
        internal UIDocument UIDoc { get; }
        private ViewController revitViewController { get; }
        private RevitOptionBarMessage revitOptionBarMessage;
        /// <summary>
        /// Id of the last picked source; it stays InvalidElementId until a pick succeeds, and it
        /// guards every highlight reset.
        /// </summary>
        private ElementId id;

        public MatchRotationSelectionMode(UIDocument uiDoc)
        {
            UIDoc = uiDoc;
            revitViewController = new ViewController(UIDoc, null, null, null);
            revitOptionBarMessage = new RevitOptionBarMessage("Match Rotation");
            id = ElementId.InvalidElementId;
        }

        /// <summary>
        /// Shows the prompt in the options bar only while the pick runs. A null reference is passed
        /// back as null and leaves id unchanged.
        /// </summary>
        private Reference getReference(string message)
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());

            revitOptionBarMessage.SetNewMessage(message);
            RibbonController.ShowOptionsBar(revitOptionBarMessage, true);
            Reference reference = UIDoc.Selection.PickObject_Safe(ObjectType.Element, message);
            RibbonController.HideOptionsBar();
            if (reference == null)
            {
                return null;
            }

            id = reference.ElementId;
            return reference;
        }

        private List<Reference> getReferences(string message)
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());

            List<Reference> references = UIDoc.Selection.PickObjects_Safe(ObjectType.Element, message).ToList();
            if (id != ElementId.InvalidElementId)
            {
                revitViewController.ResetColorChanges(new List<ElementId>() { id });
            }

            if (references == null)
            {
                return null;
            }

            return references;
        }

        public List<Element> SelectElementsForRotation()
        {
            // The options bar's data model runs its own selection loop; its exit code and the ids
            // it collected decide the outcome.
            MultiSelectionRevitOptionBar_DataModel data = new MultiSelectionRevitOptionBar_DataModel(UIDoc, "Match Rotation", "Select target elements for match rotation", null);
            MultiSelectionRevitOptionBar bar = new MultiSelectionRevitOptionBar(data);
            RibbonController.ShowOptionsBar(bar, true);
            data.RunSelection();
            RibbonController.HideOptionsBar();
            // The source highlight is reset before the result is checked, so it is cleared whether
            // or not any targets were chosen.
            if (id != ElementId.InvalidElementId)
            {
                revitViewController.ResetColorChanges(new List<ElementId>() { id });
            }
            // Exit codes 0, 1 and 3, or 2 with no ids picked, all return null, and null ends the
            // caller's loop.
            if ((0 == data.ExitCode)
                || (1 == data.ExitCode)
                || (3 == data.ExitCode)
                || (2 == data.ExitCode && !data.SelectedElementsId.Any()))
            {
                return null;
            }
            return ElementSelections.GetElements(UIDoc.Document, data.SelectedElementsId.Select(r => r), false);
        }

        public Element SelectElement()
        {
            Reference reference = getReference("Select source element");
            if (reference == null)
            {
                return null;
            }
            Element el = UIDoc.Document.GetElement(reference.ElementId);
            // The source stays highlighted while the targets are picked; SelectElementsForRotation
            // or Dispose resets it later.
            revitViewController.HighlightSecondaryElements(new List<ElementId>() { reference.ElementId });
            return el;
        }

        /// <summary>
        /// Runs when the caller's pick loop exits, so no selection or source highlight is left
        /// behind.
        /// </summary>
        public void Dispose()
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            if (id != ElementId.InvalidElementId)
            {
                revitViewController.ResetColorChanges(new List<ElementId>() { id });
            }
        }
    }
}
