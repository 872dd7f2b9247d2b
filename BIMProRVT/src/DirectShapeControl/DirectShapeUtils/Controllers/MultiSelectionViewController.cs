/*
 * Runs an interactive Revit pick loop in which the user toggles point picks on elements and the
 * picked references collect in SelectedPointsReferences.
 * SelectPerpendicularElementsPointsIgnoreEmptySelection shows a selection option bar and repeats
 * pickPoints until a pick throws. It then reads the option bar state to decide whether the run was
 * cancelled. Each pick highlights or un-highlights its element through the shared BradeLia view
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using static DirectShapeControl.Static.Constants.UI;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Ribbon;
using DirectShapeControl.Utils.Filters;
using BradeLia.Revit.Controllers;

namespace DirectShapeControl.DirectShapeUtils.Controllers
{
    internal class MultiSelectionViewController
    {

        public UIDocument UIDocument { get; private set; }
        public List<Reference> SelectedPointsReferences => selectedPointsReferences;
        public List<Element> SelectedElements => selectedElements;

        private List<Reference> selectedPointsReferences;
        private List<Element> selectedElements;

        private BradeLia.Revit.Controllers.ViewController revitViewController;

        public MultiSelectionViewController(UIDocument uIDocument)
        {
            UIDocument = uIDocument;

            revitViewController = new BradeLia.Revit.Controllers.ViewController(
                UIDocument, null, null, null);

            selectedPointsReferences = new List<Reference>();
            selectedElements = new List<Element>();
        }

        public void Dispose()
        {
            revitViewController.Dispose();
            revitViewController = null;
        }

        #region REVIT API    

        internal Result SelectPerpendicularElementsPointsIgnoreEmptySelection(Line line)
        {
            return StartActionIgnoreEmptySelection(() => pickPoints(OptionBarMsg.SelectPerpendicularElementsMsg, line), true, true, OptionBarMsg.SelectPerpendicularElementsMsg);
        }

        private void pickPoints(string toolTip, Line line)
        {
            // Only points on elements that the PerpendicularFilter, built from the document and
            // the given line, lets through can be picked.
            Reference selectedReference = UIDocument.Selection.PickObject(
                ObjectType.PointOnElement, 
                new PerpendicularFilter(UIDocument.Document, line), 
                toolTip);

            // Picking an element that already has a stored reference acts as a deselect: its color
            // is reset and every reference with that ElementId is removed. Otherwise the element
            // is highlighted and the new reference is added.
            if (selectedPointsReferences.Where(rf => rf.ElementId == selectedReference.ElementId).Any())
            {
                revitViewController.ResetColorChangesTransWrap(
                    new List<ElementId>() { selectedReference.ElementId });

                selectedPointsReferences.RemoveAll(rf => rf.ElementId == selectedReference.ElementId);
            }
            else
            {
                revitViewController.HighlightOnlyPrimaryElementTransWrap(selectedReference.ElementId);

                selectedPointsReferences.Add(selectedReference);
            }
        }

        private Result StartActionIgnoreEmptySelection(Action action, bool selectDeselectMode, bool nextStepBtn, string toolTip)
        {
            var opbar = new SelectionOptionBar(toolTip, true, nextStepBtn);

            try
            {
                RibbonController.ShowOptionsBar(opbar);

                // With selectDeselectMode true this loop has no normal exit. It ends only when
                // action throws, for example when the user cancels PickObject, so control leaves
                // through the catch.
                do
                {
                    action();
                }
                while (selectDeselectMode);
            }
            catch (Exception)
            {
                // An exception while the option bar is INITIAL or CANCEL counts as a cancelled
                // run. Any other state returns Succeeded and keeps the references gathered so far.
                if (opbar.State == SelectionOptionBar.SelectionOptionBarState.INITIAL ||
                    opbar.State == SelectionOptionBar.SelectionOptionBarState.CANCEL)
                {
                    return Result.Cancelled;
                }
                else
                {
                    return Result.Succeeded;
                }
            }
            finally
            {
                // Runs on every exit path, so the view controller is disposed and the option bar
                // hidden even when the pick loop throws.
                revitViewController.Dispose();

                RibbonController.HideOptionsBar();
            }

            return Result.Succeeded;
        }

        #endregion
    }
}
