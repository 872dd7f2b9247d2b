/*
 * Runs an interactive two-step pick in Revit. The first step picks a reference element, which may
 * lie inside a linked model, and the second picks a target element. Each step loops inside its own
 * option bar until a pick throws. The choices are kept in public fields that callers read
 * afterwards. All highlighting goes through one shared view controller, which every step clears
 * when it finishes. The target step runs only after the reference step returns Succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Ribbon;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils.Filters;
using BradeLia.Common.Constants;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;

namespace ProductivityTools_Revit.MatchSlopeToStructure
{
    /// <summary>
    /// Drives the two-step pick of a reference structure element and a target run, keeping each
    /// choice highlighted until selection ends.
    /// </summary>
    internal class MatchSlopeViewController
    {
        private UIDocument UIDocument { get; }
        /// <summary>
        /// Set during the first step and read after selection returns; null means no reference is
        /// currently chosen.
        /// </summary>
        public Element ReferenceElement;
        public Element TargetElement;
        /// <summary>
        /// Link instance that holds the current reference, or null when the reference is in the
        /// host document; highlight and reset calls pass it so the overlay lands on the right
        /// instance.
        /// </summary>
        private RevitLinkInstance referenceLinkInstance;

        private ViewController revitViewController { get; }
        public MatchSlopeViewController(UIDocument uiDoc)
        {
            UIDocument = uiDoc;

            revitViewController = new ViewController(UIDocument);
            // Both choices start null, so Next is disabled on the first pass of each step.
            ClearSelection();
        }

        internal Result SelectElements()
        {
            // The first flag makes the step loop, and the second tells StartSelection which field
            // enables Next: true checks the reference, false checks the target.
            Result result = StartSelection(
                () => SelectReferanceElement(Constants.MatchSlopeToStructureNames.SelectReferenceElementMsg),
                true,
                true,
                Constants.MatchSlopeToStructureNames.SelectReferenceElementMsg);

            // A cancelled reference step ends the command before the target is ever requested.
            if (result != Result.Succeeded)
                return result;

            return StartSelection(
                () => SelectTargerElement(Constants.MatchSlopeToStructureNames.SelectTargetElementMsg),
                true,
                false,
                Constants.MatchSlopeToStructureNames.SelectTargetElementMsg);
        }

        internal Result ApplyCancelAction()
        {
            // Selection mode is off, so the pick runs once and no Next button state is refreshed.
            return StartSelection(
                () => EmptySelection(Constants.MatchSlopeToStructureNames.PreviewDlgMsg),
                false,
                false,
                Constants.MatchSlopeToStructureNames.PreviewDlgMsg);
        }

        private void SelectReferanceElement(string msg)
        {
            // Point picks are used because only they can reach elements inside linked models.
            Reference reference = UIDocument.Selection.PickObject(ObjectType.PointOnElement, new MatchSlopeReferenceElementFilter(UIDocument.Document), msg);
            Element element = UIDocument.Document.GetElement(reference.ElementId);
            RevitLinkInstance revitLinkInstance = element as RevitLinkInstance;

            // For a pick inside a link, the host-document element is the link instance, so the
            // real element is fetched from the link document through LinkedElementId.
            if (revitLinkInstance != null)
            {
                element = revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
            }

            // Picking the current reference again deselects it, while picking a different element
            // replaces it. A linked element is highlighted through an overlay of its link instance.
            if (ReferenceElement == null)
            {
                ReferenceElement = element;
                referenceLinkInstance = revitLinkInstance;
                revitViewController.HighlightPrimaryElement(new List<Element>() { ReferenceElement }, new List<Element>(), referenceLinkInstance);
                return;
            }

            else if (element.Id.IntegerValue == ReferenceElement.Id.IntegerValue)
            {
                ReferenceElement = null;
                revitViewController.ResetColorChanges(new List<Element>() { element }, referenceLinkInstance);
                return;
            }

            // The old highlight is reset with the old link instance before either field is
            // overwritten, because the overlay belongs to that instance.
            revitViewController.ResetColorChanges(new List<Element>() { ReferenceElement }, referenceLinkInstance);
            ReferenceElement = element;
            referenceLinkInstance = revitLinkInstance;
            revitViewController.HighlightPrimaryElement(new List<Element>() { ReferenceElement }, new List<Element>(), referenceLinkInstance);
        }

        private void EmptySelection(string msg)
        {
            UIDocument.Selection.PickObject(ObjectType.Element, new EmptyFilter(), msg);
        }

        private void SelectTargerElement(string msg)
        {
            // Target picks are plain element picks in the host document, so no link lookup is
            // needed here.
            Reference reference = UIDocument.Selection.PickObject(
                ObjectType.Element,
                new MatchSlopeTargetElementFilter(),
                msg);

            Element element = UIDocument.Document.GetElement(reference.ElementId);

            // The same toggle-or-replace rule applies to the target pick.
            if (TargetElement == null)
            {
                TargetElement = element;
                // The target gets the secondary highlight, addressed by element id rather than by
                // element.
                revitViewController.HighlightSecondaryElements(new List<ElementId>() { TargetElement.Id });
                return;
            }
            else if (element.Id.IntegerValue == TargetElement.Id.IntegerValue)
            {
                TargetElement = null;
                revitViewController.ResetColorChanges(new List<ElementId>() { element.Id });

                return;
            }
            revitViewController.ResetColorChanges(new List<ElementId>() { TargetElement.Id });
            TargetElement = element;
            revitViewController.HighlightSecondaryElements(new List<ElementId>() { TargetElement.Id });
        }

        /// <summary>
        /// Repeats the pick until PickObject throws, which ends the loop when the user cancels or
        /// presses an option-bar button. The bar state then decides the result: Next or Apply count
        /// as success, and anything else counts as cancel.
        /// </summary>
        private Result StartSelection(Action action, bool isSelectionMode, bool isFirstSelection, string msg)
        {
            MatchSlopeOptionBar matchSlopeOptionBar = new MatchSlopeOptionBar(isSelectionMode, msg);
            try
            {
                RibbonController.ShowOptionsBar(matchSlopeOptionBar);
                if (isSelectionMode)
                {
                    // Each pass refreshes Next before waiting on the next pick, so toggling the
                    // choice off disables Next again.
                    while (true)
                    {
                        if (isSelectionMode)
                        {
                            if (isFirstSelection)
                            {
                                // Next stays disabled until this step's element is chosen.
                                matchSlopeOptionBar.Next_Button.IsEnabled = ReferenceElement != null;
                            }
                            else
                            {
                                matchSlopeOptionBar.Next_Button.IsEnabled = TargetElement != null;
                            }
                        }
                        action.Invoke();
                    }
                }
                else
                {
                    action.Invoke();
                }
                // Reached only when selection mode is off and the single pick returns without
                // throwing; the looping branch can leave only through an exception.
                return Result.Succeeded;
            }
            catch (Exception)
            {
                // Every exception lands here, including an ordinary cancel of the pick, so the
                // result depends only on the state the option bar recorded.
                if (matchSlopeOptionBar.State == MatchSlopeOptionBar.MatchSlopeOptionBarState.NEXT || matchSlopeOptionBar.State == MatchSlopeOptionBar.MatchSlopeOptionBarState.Apply)
                {
                    return Result.Succeeded;
                }
                return Result.Cancelled;
            }
            finally
            {
                // Highlights and the option bar are always removed, whichever way selection ends.
                revitViewController.ResetAll();
                RibbonController.HideOptionsBar();
            }
        }

        private void ClearSelection()
        {
            // Resets both choices so that the null checks in the pick methods and the Next button
            // logic start from an empty state.
            ReferenceElement = null;
            TargetElement = null;
        }
    }
}
