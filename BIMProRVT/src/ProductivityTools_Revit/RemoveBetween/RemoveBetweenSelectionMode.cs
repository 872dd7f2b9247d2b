/*
 * Drives the two picks of Remove Between. Each pick clears the current selection, shows its prompt
 * in the options bar, and uses a filter made for that step. The first pick highlights the chosen
 * element and remembers its id, and the second pick resets that colour change. Dispose clears the
 * selection, resets any highlight still remembered, and hides the options bar.
 */
using Autodesk.Revit.UI;
using System;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using System.Collections.Generic;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Controllers;
using ObroLix.HELPERS.UI;

namespace ProductivityTools_Revit.RemoveBetween
{
    internal class RemoveBetweenSelectionMode : IDisposable
    {
        private RevitOptionBarMessage revitOptionBarMessage;

        /// <summary>
        /// Set by SelectFirstElement and set to InvalidElementId after the second pick, so only a
        /// highlight still shown gets reset.
        /// </summary>
        private ElementId HighlightedElementId;

        internal UIDocument UIDoc { get; }
        private ViewController revitViewController { get; }

        public RemoveBetweenSelectionMode(UIDocument uiDoc)
        {
            UIDoc = uiDoc;
            revitViewController = new ViewController(UIDoc);
            revitOptionBarMessage = new RevitOptionBarMessage("Remove Between");
        }
        private Reference getReference(ISelectionFilter filter, string message)
        {
            // this is to avoid to have another element selected during pick object
            UIDoc.Selection.SetElementIds(new List<ElementId>());

            revitOptionBarMessage.SetNewMessage(message);
            ObroLix.HELPERS.RibbonController.ShowOptionsBar(revitOptionBarMessage, true);


            // The options bar is hidden whether or not a reference came back. A null result is
            // passed on as null, and the command treats it as the user stopping.
            Reference result = ElementSelections.PickObject_Safe(UIDoc.Selection, ObjectType.Element, filter, message);
            ObroLix.HELPERS.RibbonController.HideOptionsBar();
            if (result is null)
            {
                return null;
            }

            return result;
        }
        public Element SelectFirstElement(string message)
        {
            Reference selectedReference = getReference(new FirstElementFilter(), message);
            if (selectedReference is null)
            {
                return null;
            }

            Element result = UIDoc.Document.GetElement(selectedReference);

            // Highlighting happens before the id check, but only a valid id is remembered for a
            // later reset.
            revitViewController.HighlightOnlyPrimaryElement(new List<ElementId>() { result.Id });
            if (result.Id.IsValid())
            {
                HighlightedElementId = result.Id;
            }

            return result;
        }
        public Element SelectSecondElement(string message, Element firstElement)
        {
            // The filter is built from the first element, so only elements with a matching
            // connector can be picked.
            Reference selectedReference = getReference(new SecondElementFilter(firstElement), message);
            if (selectedReference is null)
            {
                return null;
            }

            Element result = UIDoc.Document.GetElement(selectedReference);

            // The first element's highlight is cleared here, before the command starts changing
            // the model.
            if (HighlightedElementId.IsValid())
            {
                revitViewController.ResetColorChanges(new List<ElementId>() { HighlightedElementId });
            }

            HighlightedElementId = ElementId.InvalidElementId;

            return result;
        }

        public void Dispose()
        {
            // this is to avoid to have another element selected during pick object
            UIDoc.Selection.SetElementIds(new List<ElementId>());

            if (HighlightedElementId.IsValid())
            {
                revitViewController.ResetColorChanges(new List<ElementId>() { HighlightedElementId });
            }
            ObroLix.HELPERS.RibbonController.HideOptionsBar();
        }
    }
}
