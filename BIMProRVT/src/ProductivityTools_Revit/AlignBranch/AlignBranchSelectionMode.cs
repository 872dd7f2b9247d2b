/*
 * Drives the two picks for branch alignment. Each pick clears the selection, shows a prompt in the
 * option bar and accepts only straight elements. The first picked element is highlighted and its
 * id is held until the second pick succeeds or the object is disposed; at that point the colour
 * change is reset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.HELPERS.UI;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;

namespace ProductivityTools_Revit.AlignBranch
{
    class AlignBranchSelectionMode : IDisposable
    {
        internal UIDocument UIDoc { get; }
        private BradeLia.Revit.Controllers.ViewController revitViewController { get; }

        private RevitOptionBarMessage revitOptionBarMessage;
        private ElementId resetColorElementId;

        public AlignBranchSelectionMode(UIDocument uiDoc)
        {
            UIDoc = uiDoc;
            revitViewController = new BradeLia.Revit.Controllers.ViewController(UIDoc);

            revitOptionBarMessage = new RevitOptionBarMessage("Align Branch");
        }

        private Reference getReference(StraightElementFilter filter, string message)
        {
            UIDoc.Selection.SetElementIds(new List<ElementId>());
            revitOptionBarMessage.SetNewMessage(message);
            RibbonController.ShowOptionsBar(revitOptionBarMessage, true);

            var elementRef = UIDoc.Selection.PickObject_Safe(ObjectType.Element, filter ,message);

            RibbonController.HideOptionsBar();

            return elementRef;
        }

        public (Element element, XYZ p)? SelectFirtsElement()
        {
            Reference firstElemRef = getReference(new StraightElementFilter(null), "Select base element for aligment");
            if (firstElemRef == null)
            {
                return null;
            }

            var firstElement = UIDoc.Document.GetElement(firstElemRef.ElementId);

            revitViewController.HighlightSecondaryElements(new List<ElementId>() { firstElement.Id });
            // Held so the highlight can be reset later: by SelectSecondElement on success, or by
            // Dispose if the second pick is cancelled.
            resetColorElementId = firstElement.Id;

            return (firstElement, firstElemRef.GlobalPoint);
        }

        public Element SelectSecondElement(ElementId firstElementId)
        {
            // Passing the first id makes the filter refuse the base element itself.
            Reference secondElemRef = getReference(new StraightElementFilter(firstElementId), "Select element for aligment");

            if (secondElemRef == null)
            {
                return null;
            }

            Element secondElement = UIDoc.Document.GetElement(secondElemRef.ElementId);


            revitViewController.ResetColorChanges(new List<ElementId>() { this.resetColorElementId });
            // Marks that nothing is left to reset, so Dispose skips the colour reset.
            resetColorElementId = ElementId.InvalidElementId;

            return secondElement;
        }

        public void Dispose()
        {
            // An id is still held here only when a first pick was highlighted and no second pick
            // followed.
            if (resetColorElementId.IsValid())
            {
                revitViewController.ResetColorChanges(new List<ElementId>() { this.resetColorElementId });
            }

            UIDoc.Selection.SetElementIds(new List<ElementId>());
        }
    }

    #region selection filteres

    /// <summary>
    /// Accepts elements that FormTypeCache reports as straight, except the one id given; the first
    /// pick passes null because there is nothing to exclude yet.
    /// </summary>
    class StraightElementFilter : ISelectionFilter
    {
        ElementId firstElementId;
        public StraightElementFilter(ElementId id) 
        {
            firstElementId = id;
        }

        public bool AllowElement(Element elem)
        {
            return FormTypeCache.ElementIsStraight(elem) && elem.Id != firstElementId;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Reference-level picks are always refused, which leaves acceptance of these element
            // picks to AllowElement.
            return false;
        }
    }

    #endregion
}
