/*
 * Provides the interactive pick for the remove-straight loop. Each call clears the current
 * selection, shows a prompt in the options bar, lets the user pick one element that passes
 * StraightElementsFilter, and then hides the bar. The picked element is returned with the clicked
 * global point, which the caller uses to decide which end moves. Disposing clears the selection
 * again.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.HELPERS.UI;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;

namespace ProductivityTools_Revit.RemoveStraight
{
    internal class RemoveStraightSelectionMode : IDisposable
    {
        private RevitOptionBarMessage revitOptionBarMessage;
        internal UIDocument UIDoc { get; }
        public RemoveStraightSelectionMode(UIDocument uiDoc)
        {
            this.UIDoc = uiDoc;
            this.revitOptionBarMessage = new RevitOptionBarMessage("Remove Straight");
        }
      
        private Reference enterSelectionMode()
        {
            // Clearing first stops an earlier selection from carrying over into the next pick.
            UIDoc.Selection.SetElementIds(new List<ElementId>());

            revitOptionBarMessage.SetNewMessage("Select the straight element you want to delete. Note: Clicking on a specific end of the straight element will determine which end of the connecting fitting will move to connect to the other end.");

            RibbonController.ShowOptionsBar(revitOptionBarMessage, true);

            Autodesk.Revit.DB.Reference resultFromSelection = ElementSelections.PickObject_Safe(UIDoc.Selection,
                ObjectType.Element, new StraightElementsFilter(), "Delete Straight");

            RibbonController.HideOptionsBar();
            return resultFromSelection;
        }

        public (Element, XYZ)? GetSelectedElement()
        {

            Reference selectedReference = this.enterSelectionMode();
            // A null reference from PickObject_Safe is passed on as a null result, which ends the
            // caller's loop.
            if (selectedReference == null) { return null; }

            // GlobalPoint is the clicked position on the element, not a connector location.
            return (UIDoc.Document.GetElement(selectedReference.ElementId), selectedReference.GlobalPoint);

        }

        public void Dispose()
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
        }
    }

    internal class StraightElementsFilter : ISelectionFilter
    {
        public StraightElementsFilter()
        {
        }

        /// <summary>
        /// Only elements that FormTypeCache reports as straight can be picked.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            return FormTypeCache.ElementIsStraight(elem);
        }

        /// <summary>
        /// Every reference-level candidate is rejected, so acceptance rests on AllowElement alone.
        /// </summary>
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
