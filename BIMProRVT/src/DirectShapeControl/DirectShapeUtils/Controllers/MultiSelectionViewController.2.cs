using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Ribbon;
using DirectShapeControl.static_link;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.UI.ViewModel.Modal_Window;
using DirectShapeControl.Utils.Filters;
using ObroLix.Addin.Shared;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Selection;
using BradeLia.Utils; 

namespace DirectShapeControl.DirectShapeUtils.Controllers
{
    /// <summary>
    /// Collects point picks on elements perpendicular to a given line and shows them highlighted in
    /// the active view while the picking session runs.
    /// </summary>
    class MultiSelectionViewController
    {
        /// <summary>
        /// Holds at most one reference per element, because a second pick on the same element
        /// removes it instead of adding it.
        /// </summary>
        List<Reference> selectedPointsReferences;
        public List<Reference> SelectedPointsReferences
        {
            get
            {
                return this.selectedPointsReferences;
            }
        }

        List<Element> selectedElements;
        public List<Element> SelectedElements
        {
            get
            {
                return this.selectedElements;
            }
        }

        public UIDocument UIDocument { get; private set; }

        ViewController revitViewController;

        /// <summary>
        /// The view controller is bound to this document, so the highlight and reset calls act on
        /// its active view.
        /// </summary>
        public MultiSelectionViewController(UIDocument uIDocument)
        {
            this.UIDocument = uIDocument;
            this.revitViewController = new ViewController(this.UIDocument);

            this.selectedPointsReferences = new List<Reference>();
            this.selectedElements = new List<Element>();
        }

        #region Actions

        /// <summary>
        /// Keeps picking until the picker throws; leaving the option bar with nothing picked still
        /// counts as success rather than failure.
        /// </summary>
        internal Result SelectPerpendicularElementsPointsIgnoreEmptySelection(Line line)
        {
            return StartActionIgnoreEmptySelection(
                        () => this.pickPoints(DirectShapeControl.Static.Constants.UI.OptionBarMsg.SelectPerpendicularElementsMsg, line),
                        true,
                        true,
                        DirectShapeControl.Static.Constants.UI.OptionBarMsg.SelectPerpendicularElementsMsg);
        }

        #endregion

        #region Pickers

        /// <summary>
        /// Picks a point on an element perpendicular to the line and toggles its selection.
        /// </summary>
        private void pickPoints(string toolTip, Autodesk.Revit.DB.Line line)
        {
            // PickObject throws when the user cancels or the option bar ends the pick; that
            // exception is the only way out of the picking loop.
            var pointRef = UIDocument.Selection.PickObject(ObjectType.PointOnElement,
                                                           new PerpendicularFilter(UIDocument.Document, line),
                                                           toolTip);


            // Matching goes by element id alone, so a second pick anywhere on an already picked
            // element deselects it.
            if (this.selectedPointsReferences.Where(rf => rf.ElementId == pointRef.ElementId).Any())
            {
                // The colour override is reset before the reference is removed, so the element
                // leaves both the view and the list.
                revitViewController.ResetColorChanges(new List<ElementId>() { pointRef.ElementId });
                this.selectedPointsReferences.RemoveAll(rf => rf.ElementId == pointRef.ElementId);
            }
            else
            {
                revitViewController.HighlightOnlyPrimaryElement(pointRef.ElementId);
                this.selectedPointsReferences.Add(pointRef);
            }
        }

        #endregion

        #region Action Runners
        /// <summary>
        /// With selectDeselectMode true the loop has no normal exit, so only the catch block
        /// decides the result. CANCEL on the bar, or an escape while the bar is still INITIAL,
        /// gives Cancelled; FINISH on the bar gives Succeeded.
        /// </summary>
        private Result StartActionIgnoreEmptySelection(System.Action action, bool selectDeselectMode, bool nextStepBtn, string toolTip)
        {
            SelectionOptionBar selectionOptionBarVM = new SelectionOptionBar(toolTip, true, nextStepBtn);

            try
            {
                RibbonController.ShowOptionsBar(selectionOptionBarVM);



                // Each pass runs one pick, so the user can keep toggling elements until the bar or
                // Escape stops the picker.
                do   // Start do-while loop
                {
                    action();   // Invoke action
                } while (selectDeselectMode); // Continue loop if 'selectDeselectMode' is true

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Cancelled is returned both when the bar was cancelled and when the pick was
                // escaped before the bar was used. The picked references remain in
                // SelectedPointsReferences either way.
                if (selectionOptionBarVM.State == SelectionOptionBar.SelectionOptionBarState.CANCEL
                    || selectionOptionBarVM.State == SelectionOptionBar.SelectionOptionBarState.INITIAL)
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
                // Reset the view color overrides
                this.revitViewController.ResetAll();
                // Runs on every exit path, so no highlight or option bar is left behind after an
                // exception.
                RibbonController.HideOptionsBar();
            }
        }
        #endregion
    }
}
