/*
 * Runs interactive Revit picking that edits which MEP runs a hanger carries, with hangers
 * identified as DirectShapes whose IsHanger check passes. The selected runs, the selected hanger
 * ids and the runs to reassign are shared state across pick steps. Public Start methods clear or
 * keep that state, then pass a pick routine to StartAction or StartActionTwoMods. Those two show
 * an option bar, turn thin lines off and repeat the pick until the bar's state ends the loop
 * through an exception. Each pick resolves its element through GetElementAndSetRestrcitions, which
 * binds currentDocument on the first pick. Later filters stay limited to that document until
 * ClearLimitations frees it once both selections are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Ribbon;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils.Controllers;
using DirectShapeControl.Utils.Filters;
using Galrinix;
using BradeLia.Common.Controller;
using BradeLia.Common.Exceptions;
using BradeLia.Common.Extensions;
using BradeLia.Common.Structures.Settings.Colors;
using BradeLia.Revit;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Exceptions;
using BradeLia.Revit.Extensions;
using BradeLia.Traversal;
using BradeLia.Traversal.Common;
using BradeLia.Traversal.Revit;
using BradeLia.UI.Extensions;
using Galrinix.Revit;
using Galrinix.Revit.Filters;

namespace DirectShapeControl.Utils.Controllers
{
    /// <summary>
    /// Holds one multi-step selection session on a UIDocument. Callers start steps in sequence and
    /// read the public enumerables afterwards; state from one step carries into the next unless the
    /// step calls ClearSelection.
    /// </summary>
    internal class EditAssignmentViewController
    {
        public UIDocument UIDocument { get; private set; }

        /// <summary>
        /// Colors and highlights picked elements; every exit path of a pick loop calls ResetAll on
        /// it so no highlight is left behind.
        /// </summary>
        private ViewController revitViewController;

        //selected
        private List<Element> galrinixToReassign;

        //selected
        private List<Element> selectedGalrinix;
        /// <summary>
        /// Ids resolve in SelectionDocument.HangerDocument, which may be the host or a linked
        /// document.
        /// </summary>
        private List<ElementId> selectedHangersIds;

        /// <summary>
        /// Null until the first pick binds the session to the host or a link; ClearLimitations sets
        /// it back to null.
        /// </summary>
        private HangerDocumentInfo currentDocument;

        public IEnumerable<Element> GalrinixToReassign => galrinixToReassign;
        public IEnumerable<ElementId> SelectedHangersIds => selectedHangersIds;
        public IEnumerable<Element> SelectedGalrinix => selectedGalrinix;

        /// <summary>
        /// Survives across Start calls, so a linked-mode choice made in one step applies to the
        /// next; only option-bar switches change it.
        /// </summary>
        private bool IsLinkedMode { get; set; }

        /// <summary>
        /// Falls back to a fresh host-only HangerDocumentInfo when nothing is bound yet, so lookups
        /// work before the first pick without setting currentDocument.
        /// </summary>
        private HangerDocumentInfo SelectionDocument => currentDocument ?? new HangerDocumentInfo(UIDocument.Document);

        private List<ElementId> selectedGalrinixIds => selectedGalrinix.Select(p => p.Id).ToList();

        /// <summary>
        /// Recomputed on each access by resolving ids in the hanger document, so it reflects the
        /// current id list.
        /// </summary>
        private List<Element> selectedHangers => selectedHangersIds.Select(hId => SelectionDocument.HangerDocument.GetElement(hId)).ToList();

        /// <summary>
        /// The selected runs and their hangers together, used as the set to reset and highlight
        /// before a selection changes.
        /// </summary>
        private List<Element> selectedHangerMepGroup => selectedGalrinix.Union(selectedHangers).ToList();

        public EditAssignmentViewController(UIDocument uIDocument)
        {
            this.UIDocument = uIDocument;

            revitViewController = new ViewController(this.UIDocument, null, null, null);
            // Creates the three lists so the public enumerables and the derived properties never
            // see null.
            ClearSelection();
        }

        /// <summary>
        /// Keeps existing selection, picks without group expansion, and allows switching between
        /// host and linked picking.
        /// </summary>
        internal Result StartSelectHangers(bool isSelectionRestricted = true)
        {
            return StartAction(
                    () => PickHangersOrGalrinix(false, isSelectionRestricted, HangerAssignmentTypes.MUlTIPLE),
                    false, isLinkedSwitchMode: true);
        }

        /// <summary>
        /// First mode picks restricted runs or hangers with group expansion; second mode picks
        /// unrestricted hangers one by one.
        /// </summary>
        internal Result StartSelectHangersGroupViaTwoMods(bool isFinal = false)
        {

            return StartCustomSelectHangersGroupViaTwoSelectionMods(
                isFinal,
                string.Empty,
                true,
                HangerAssignmentTypes.MUlTIPLE,
                false,
                HangerAssignmentTypes.MUlTIPLE);
        }

        internal Result StartSelectHangersGroup(bool isFinal = false)
        {
            // The linked switch is offered only on non-final steps.
            return StartCustomSelectHangersGroup(isFinal, string.Empty, true, !isFinal);
        }

        internal Result StartCustomSelectHangersGroup(bool isFinal = false, 
            string customFinalStepText = null, 
            bool isSelectionRestricted = false,
            bool isLinkedSwitchMode = false,
            HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
        {
            // Starts from an empty selection so group expansion builds a new set.
            ClearSelection();
            return StartAction(
                    () => PickHangersOrGalrinix(true,isSelectionRestricted, hangerAssignmentTypes), isFinal, customFinalStepText, isLinkedSwitchMode: isLinkedSwitchMode);
        }

        /// <summary>
        /// The ParallelFilter is built over the selectedGalrinix list as it stands at this call.
        /// ClearSelection has just replaced that list, and later picks assign new lists too, so the
        /// filter never sees those later lists.
        /// </summary>
        internal Result StartCustomSelectAlignmentFirstStep(
            bool isFinal = false,
            string customFinalStepText = null,
            bool isSelectionRestricted = true,
            bool isLinkedSwitchMode = true,
            HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
        {
            ClearSelection();
            return StartAction(
                    () => PickHangersOrGalrinix(true, isSelectionRestricted, 
                        hangerAssignmentTypes, new ParallelFilter(selectedGalrinix)),
                    isFinal, customFinalStepText, isAligmentFunctionality: true, isLinkedSwitchMode: true);
        }

        /// <summary>
        /// Passes true into StartAction's isSingleSelection, so one pick is made among the given
        /// ids and the step returns Succeeded.
        /// </summary>
        internal Result StartCustomSelectAlignmentSecondStep(List<ElementId> ids,
            bool isFinal = false,
            string customFinalStepText = null,
            bool isSelectionRestricted = true,
            HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
        {
            ClearSelection();
            return StartAction(
                    () => PickHangersOrGalrinix(true, isSelectionRestricted, hangerAssignmentTypes, AllowElementsFilter.GetInstance(ids)),
                    isFinal, customFinalStepText, true);
        }

        /// <summary>
        /// The option bar's SWITCH state changes which of the two pick routines runs; see
        /// StartActionTwoMods.
        /// </summary>
        internal Result StartCustomSelectHangersGroupViaTwoSelectionMods(
            bool isFinal = false, 
            string customFinalStepText = null,
           bool isSelectionRestrictedFirstMode = true,
           HangerAssignmentTypes hangerAssignmentTypeFirstMode = HangerAssignmentTypes.MUlTIPLE,
           bool isSelectionRestrictedSecondMode = false,
           HangerAssignmentTypes hangerAssignmentTypeSecomdMode = HangerAssignmentTypes.MUlTIPLE)
        {
            return StartActionTwoMods(
                    () => PickHangersOrGalrinix(true, isSelectionRestrictedFirstMode, hangerAssignmentTypeFirstMode),
                    () => PickHangers(isSelectionRestrictedSecondMode, hangerAssignmentTypeSecomdMode),
                    isFinal, customFinalStepText);
        }

        /// <summary>
        /// Does not clear selection: it builds galrinixToReassign against hangers and runs chosen
        /// in an earlier step, and is always a final step.
        /// </summary>
        internal Result StartSelectGalrinixToAddToHangers()
        {
            return StartAction(PickGalrinix, true);
        }

        /// <summary>
        /// Limits picks to the currently selected runs, so only runs already carried can be marked
        /// for removal.
        /// </summary>
        internal Result StartSelectGalrinixToRemoveFromHangers()
        {
            return StartAction(
                    () => PickGalrinix(selectedGalrinixIds), true);

        }
        /// <summary>
        /// Runs the picked element's expansion through the toggle logic one element at a time, then
        /// drops any element without a location line.
        /// </summary>
        private void UpdateCurrentSelection(List<Element> preSelected, Element pickedElement, bool includeConnections, bool includeGroup)
        {
            foreach (var hangerMep in includeGroup ? GetNewGalrinixGroup(pickedElement) : GetNewGalrinix(pickedElement))
            {
                UpdateSelection(preSelected, hangerMep, includeConnections);
            }
            preSelected.RemoveAll(p => p.GetLocationCurveLine() == null);
        }

        /// <summary>
        /// Toggles by integer id: an element already present is removed, otherwise added. With
        /// connections, the whole run follows the root's direction. Example: root A absent, run
        /// A-B-C with B present: A and C are added, B stays. Root present: A removed and any
        /// present run members removed, absent ones stay absent.
        /// </summary>
        private static void UpdateSelection(List<Element> preSelected, Element hangerMep, bool includeConnections)
        {
            var ex = preSelected.FirstOrDefault(p => p.Id.GetValue_Integer() == hangerMep.Id.GetValue_Integer());
            bool isContain = ex != null;
            if (isContain)
            {
                preSelected.Remove(ex);
            }
            else
            {
                preSelected.Add(hangerMep);
            }
            if (!includeConnections)
                return;
            // isContain reflects the root's state before its toggle, so every connected element
            // moves in the same direction as the root.
            foreach (var pickedConnected in hangerMep.TraverseConnectedAlongRun(considerInsulation: true))
            {
                var conEx = preSelected.FirstOrDefault(p => p.Id.GetValue_Integer() == pickedConnected.Id.GetValue_Integer());
                if (conEx != null && isContain)
                {
                    preSelected.Remove(conEx);
                }
                else if (conEx == null && !isContain)
                {
                    preSelected.Add(pickedConnected);
                }
            }
        }

        /// <summary>
        /// A hanger yields the runs it carries, resolved in the MEP document; an MEP element yields
        /// itself; anything else yields nothing.
        /// </summary>
        private IEnumerable<Element> GetNewGalrinix(Element pickedElement)
        {
            List<Element> result = new List<Element>();
            if (pickedElement is DirectShape && (pickedElement as DirectShape).IsHanger() )
            {
                var els = HangerParametersUtils.GetHangerProperties(pickedElement as DirectShape)
                    .MepIds.Select(intPId => SelectionDocument.MepDocument.GetElement(intPId));
                result.AddRange(els);
            }
            else if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(pickedElement))
            {
                result.Add(pickedElement);
            }
            return result;
        }

        /// <summary>
        /// Unlike GetNewGalrinix, a picked run first expands to all hangers aligned to it, and then to
        /// every run those hangers carry. Example: a run held by hangers H1 and H2, where H2 also
        /// carries a second run, yields both runs once each, thanks to Distinct.
        /// </summary>
        private IEnumerable<Element> GetNewGalrinixGroup(Element pickedElement)
        {
            var result = new List<Element>();
            if (pickedElement is DirectShape && (pickedElement as DirectShape).IsHanger())
            {
                result.Add(pickedElement);
            }
            else if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(pickedElement))
            {
                var els = HangerParametersUtils.GetAlignedProperties(pickedElement, SelectionDocument).AlignedDirectShapesUniqueId.ToList()
                    .Select(hId => SelectionDocument.HangerDocument.GetElement(hId));
                result.AddRange(els);
            }

            // Only DirectShapes in result contribute run ids, so a picked run that no hanger is
            // aligned to returns an empty sequence, not itself.
            var intIds = new List<string>();

            foreach (var hangerMep in result)
            {
                if (hangerMep is DirectShape ds)
                {
                    intIds.AddRange(HangerParametersUtils.GetHangerProperties(ds).MepIds);
                }
            }

            return intIds.Distinct().Select(intPId => SelectionDocument.MepDocument.GetElement(intPId));            
        }

        /// <summary>
        /// With isSingleSelection the action runs once. Otherwise the loop has no normal exit and
        /// ends only when the action throws with a state other than LINKED_SWITCH. The outer catch
        /// then maps the option bar state to the result.
        /// </summary>
        private Result StartAction(Action action,
            bool isFinal,
            string customStepText = null, bool isSingleSelection = false, bool isAligmentFunctionality = false, bool isLinkedSwitchMode = false)
        {
            //Turn off removal of thin lines, to show selection on plan elements
            var areThinLinesEnabled = ThinLinesOptions.AreThinLinesEnabled;

            var optionBar = new EditAssignmentOptionBar(
                isFinal, customStepText, isSingleSelection, false, IsLinkedMode, isLinkedSwitchMode);
            try
            {
                // Disabled for the whole session; finally restores the value captured above even
                // when a pick throws.
                ThinLinesOptions.AreThinLinesEnabled = false;
                RibbonController.ShowOptionsBar(optionBar);
                if (isAligmentFunctionality)
                {
                    // In alignment mode Next starts disabled and is enabled only once the picks
                    // span more than one run.
                    optionBar.Next_Button.IsEnabled = false;
                }
                if (isSingleSelection)
                {
                    action.Invoke();
                    return Result.Succeeded;
                }
                while (true)
                {
                    try
                    {
                        action.Invoke();
                        if (isAligmentFunctionality)
                        {
                            optionBar.Next_Button.IsEnabled = IsNotSameRunElements(selectedGalrinix);
                        }
                    }
                    catch (Exception)
                    {
                        // Only a linked-mode switch is handled here; cancel and the bar's other
                        // states propagate to the outer catch.
                        if (optionBar.State != EditAssignmentOptionBarState.LINKED_SWITCH)
                        {
                            throw;
                        }
                        // The new bar is built with the mode the user just chose; ResetOptionBar
                        // then clears all selection, since picks from the other document no longer
                        // apply.
                        IsLinkedMode = optionBar.IsLinked;
                        optionBar = new EditAssignmentOptionBar(
                            isFinal, customStepText, isSingleSelection, false, IsLinkedMode, isLinkedSwitchMode);
                        ResetOptionBar(optionBar);
                        
                        if (isAligmentFunctionality)
                        {
                            optionBar.Next_Button.IsEnabled = IsNotSameRunElements(selectedGalrinix);
                        }

                    }
                }
            }
            catch (Exception)
            {
                // A final step succeeds only when the bar ended in FINISH, a non-final step only
                // in EDIT; any other state, for example a plain cancel, gives Cancelled.
                if ((isFinal && optionBar.State != EditAssignmentOptionBarState.FINISH) 
                    || (!isFinal && optionBar.State != EditAssignmentOptionBarState.EDIT))
                {
                    return Result.Cancelled;
                }
                return Result.Succeeded;
            }
            finally
            {
                // Runs on every path, including the single-selection return, so colors, thin lines
                // and the option bar are always restored.
                ThinLinesOptions.AreThinLinesEnabled = areThinLinesEnabled;
                revitViewController.ResetAll();
                RibbonController.HideOptionsBar();
            }
        }

        /// <summary>
        /// Assigns new lists instead of clearing the old ones, so filters or callers holding the
        /// old lists keep their contents.
        /// </summary>
        private void ClearSelection()
        {
            galrinixToReassign = new List<Element>();
            selectedGalrinix = new List<Element>();
            selectedHangersIds = new List<ElementId>();            
        }

        #region Input

        /// <summary>
        /// Unlike StartAction, picks run through TryRun, so the loop itself decides from the bar
        /// state whether to restart, switch mode or stop. A LINKED_SWITCH failure rebuilds the bar
        /// and is then checked against NONE and SWITCH like any other failure.
        /// </summary>
        private Result StartActionTwoMods(Action firstAction, Action secondAction, bool isFinal, string customStepText = null)
        {
            //Turn off removal of thin lines, to show selection on plan elements
            var areThinLinesEnabled = ThinLinesOptions.AreThinLinesEnabled;
            ThinLinesOptions.AreThinLinesEnabled = false;
            var action = firstAction;
            var optionBar = new EditAssignmentOptionBar(isFinal, customStepText, false, true, IsLinkedMode, true);
            Result resultStatus = Result.Succeeded;
            RibbonController.ShowOptionsBar(optionBar);
            while (true)
            {
                // Recomputed before every pick so Finish is available only while at least one
                // hanger is selected.
                optionBar.Finish_Button.IsEnabled = selectedHangersIds.Any();
                if (!TryRun(action, out Exception ex))
                {
                    if (optionBar.State == EditAssignmentOptionBarState.LINKED_SWITCH)
                    {
                        IsLinkedMode = optionBar.IsLinked;
                        optionBar = new EditAssignmentOptionBar(
                                            isFinal, customStepText, false, true, IsLinkedMode, true);
                        ResetOptionBar(optionBar);
                    }
                    // A user cancel of PickObject never restarts the mode; it falls through to
                    // break and ends the session.
                    if (optionBar.State == EditAssignmentOptionBarState.NONE
                        && !(ex is Autodesk.Revit.Exceptions.OperationCanceledException))
                    {
                        // Changing or restarting a mode drops the current picks and highlights,
                        // because the two modes build the selection differently.
                        selectedGalrinix = new List<Element>();
                        selectedHangersIds = new List<ElementId>();
                        revitViewController.ResetAll();
                        action = firstAction;
                    }
                    else if (optionBar.State == EditAssignmentOptionBarState.SWITCH
                        && !(ex is Autodesk.Revit.Exceptions.OperationCanceledException))
                    {
                        selectedGalrinix = new List<Element>();
                        selectedHangersIds = new List<ElementId>();
                        revitViewController.ResetAll();
                        action = secondAction;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // Same state-to-result mapping as StartAction.
            if ((isFinal && optionBar.State != EditAssignmentOptionBarState.FINISH)
                || (!isFinal && optionBar.State != EditAssignmentOptionBarState.EDIT))
            {
                resultStatus = Result.Cancelled;
            }

            //Person action
            revitViewController.ResetAll();
            RibbonController.HideOptionsBar();

            //Revit state
            ThinLinesOptions.AreThinLinesEnabled = areThinLinesEnabled;

            return resultStatus;
        }

        /// <summary>
        /// Turns any exception from the pick into a false result so the two-mode loop can inspect
        /// it with the option bar state.
        /// </summary>
        private bool TryRun(Action action, out Exception exception)
        {
            try
            {
                action.Invoke();
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Ctrl is read after the pick returns, so holding Ctrl while clicking expands the toggle
        /// to connected run elements.
        /// </summary>
        private void PickHangersOrGalrinix(bool includeGroup, bool isSelectionRestricted, HangerAssignmentTypes hangerAssignmentType, ISelectionFilter AdditionalFilter = null)
        {
            ISelectionFilter filter = GetMepAndHangerFilter(isSelectionRestricted, false, hangerAssignmentType);
            if (AdditionalFilter != null)
            {
                // Both filters must accept an element for it to be pickable.
                filter = new CombinedSelectionFilter(filter, AdditionalFilter);
            }
            var reference = UIDocument.Selection.PickObject(IsLinkedMode ? ObjectType.LinkedElement : ObjectType.Element, filter);

            bool ctrlPressed = KeyboardUtils.IsCtrlPressed;
            var pickedElement = GetElementAndSetRestrcitions(reference);
            
            // Picks outside the bound MEP document that are not hangers are ignored, but
            // ClearLimitations still runs.
            if ((pickedElement as DirectShape)?.IsHanger() == true || pickedElement?.Document?.Equals(SelectionDocument?.MepDocument) == true)
            {
                revitViewController.ResetColorChanges(selectedHangerMepGroup, SelectionDocument.LinkInstance);

                UpdateCurrentSelection(selectedGalrinix, pickedElement, ctrlPressed, includeGroup);

                // Hangers are derived from the runs, not tracked directly: every hanger aligned to
                // any selected run is selected. Missing unique ids resolve to null and are
                // dropped.
                var hangerIds = selectedGalrinix
                    .SelectMany(p => HangerParametersUtils.GetAlignedProperties(p, SelectionDocument).AlignedDirectShapesUniqueId)
                    .Distinct()
                    .Select(stringHId => SelectionDocument.HangerDocument.GetElement(stringHId)?.Id)
                    .Where(id => id != null);

                selectedHangersIds = hangerIds.ToList();

                // Colors are reset on the old group before the update and reapplied to the new
                // one, so removed elements lose their highlight.
                revitViewController.HighlightPrimaryElement(selectedHangers, selectedGalrinix,SelectionDocument.LinkInstance);
            }
            ClearLimitations();
        }

        private void PickHangers(bool isSelectionRestricted, HangerAssignmentTypes hangerAssignmentType)
        {
            var filter = GetMepAndHangerFilter(isSelectionRestricted, true, hangerAssignmentType);
            var reference = UIDocument.Selection.PickObject(IsLinkedMode ? ObjectType.LinkedElement : ObjectType.Element, filter);
            var pickedElement = GetElementAndSetRestrcitions(reference);
            var galrinix = GetNewGalrinixGroup(pickedElement);
            // For a hanger, GetNewGalrinixGroup returns its carried runs, so this variable holds the
            // first run, not a hanger.
            var hanger = galrinix.FirstOrDefault();
            // A hanger pick toggles its id. On removal, its first carried run is dropped only if
            // no other selected hanger is aligned to it. Example: run R held by H1 and H2, both
            // selected; removing H1 keeps R because H2 remains.
            if (selectedHangersIds.Contains(pickedElement.Id))
            {
                revitViewController.ResetColorChanges(new List<Element>() { pickedElement }, SelectionDocument.LinkInstance);

                selectedHangersIds.Remove(pickedElement.Id);

                // Aligned hanger ids are resolved in the picked hanger's own document.
                var newIds = HangerParametersUtils.GetAlignedProperties(hanger, SelectionDocument)
                    .AlignedDirectShapesUniqueId
                    .Select(stringHId => pickedElement.Document.GetElement(stringHId)?.Id)
                    .Where(id => id != null)
                    .ToList();

                if (!selectedHangersIds.Intersect(newIds).Any())
                {
                    selectedGalrinix.RemoveAll(p => p.Id.GetValue_Integer() == hanger.Id.GetValue_Integer());
                }
            }
            else
            {
                selectedHangersIds.Add(pickedElement.Id);
                revitViewController.HighlightPrimaryElement(new List<Element>() { pickedElement }, new List<Element>(), SelectionDocument.LinkInstance);
                
                // Adding a hanger adds its first carried run once, matched by integer id.
                if (!selectedGalrinix.Any(p => p.Id.GetValue_Integer() == hanger.Id.GetValue_Integer()))
                    selectedGalrinix.Add(hanger);
            }
            ClearLimitations();
        }

        private void PickGalrinix()
        {
            PickGalrinix(new List<ElementId>());
        }

        /// <summary>
        /// An empty selectRange means add mode: any matching run may be picked, and runs already in
        /// selectedGalrinix are removed from the result. A non-empty range limits picks to those
        /// ids, which is remove mode.
        /// </summary>
        private void PickGalrinix(IEnumerable<ElementId> selectRange)
        {
            // Shows the chosen hangers and runs as primary and the runs to reassign as secondary
            // before the pick.
            revitViewController.ResetColorChanges(selectedHangerMepGroup, SelectionDocument.LinkInstance);
            revitViewController.HighlightPrimaryElement(selectedHangerMepGroup, galrinixToReassign, SelectionDocument.LinkInstance);

            // The shape filter comes from the selected hangers, so only runs they can support are
            // offered.
            var filter = MepFilter.GetInstance(GetShapeType(), selectRange.Select(id => id.GetValue_Integer()), false);
            filter.AllowLinkedModels = IsLinkedMode;

            if (currentDocument != null)
            {
                filter.LimitedBy = SelectionDocument.MepDocument;
            }

            var reference = UIDocument.Selection.PickObject(IsLinkedMode ? ObjectType.LinkedElement : ObjectType.Element, filter);

            bool ctrlPressed = KeyboardUtils.IsCtrlPressed;
            var pickedElement = GetElementAndSetRestrcitions(reference);

            if (pickedElement?.Document?.Equals(SelectionDocument?.MepDocument) == true)
            {
                revitViewController.ResetColorChanges(galrinixToReassign, SelectionDocument.LinkInstance);

                UpdateCurrentSelection(galrinixToReassign, pickedElement, ctrlPressed, false);

                // Only in add mode: keeps runs the hangers already carry out of the list to
                // reassign.
                if (!selectRange.Any())
                {
                    galrinixToReassign
                        .RemoveAll(p => selectedGalrinixIds
                        .Any(spId => spId.GetValue_Integer() == p.Id.GetValue_Integer()));
                }
            }
            ClearLimitations();
        }

        /// <summary>
        /// Returns the element from the link document for linked references and from the host
        /// otherwise. When currentDocument is null, the first pick binds it: to the link for a
        /// linked pick, to the snapped link for a hanger whose settings mark it as linked-snapped,
        /// or else to the host.
        /// </summary>
        private Element GetElementAndSetRestrcitions(Reference elementReference)
        {
            var element = UIDocument.Document.GetElement(elementReference);

            // The element returned by the host for a linked reference is the link instance, so the
            // real element is fetched from the link document by LinkedElementId.
            if (elementReference.LinkedElementId != null && element is RevitLinkInstance linkInstance)
            {
                var linkDocument = linkInstance.GetLinkDocument();

                if (currentDocument == null)
                {
                    currentDocument = new HangerDocumentInfo(UIDocument.Document, linkDocument, linkInstance);
                }

                element = linkDocument.GetElement(elementReference.LinkedElementId);
            }
            else if (element is DirectShape ds && ds.IsHanger() && currentDocument == null)
            {
                HangerSettings hangerSettings = HangerParametersUtils.GetHangerProperties(ds);

                if (hangerSettings.IsLinkedModelSnapped)
                {
                    var revitLinkInstance = UIDocument.Document.GetElement(hangerSettings.LinkedModel) as RevitLinkInstance;

                    currentDocument = new HangerDocumentInfo(
                        UIDocument.Document,
                        revitLinkInstance.GetLinkDocument(),
                        revitLinkInstance);
                }
                else
                {
                    currentDocument = new HangerDocumentInfo(UIDocument.Document);
                }
            }
            else if (currentDocument == null)
            {
                currentDocument = new HangerDocumentInfo(UIDocument.Document);
            }

            return element;
        }

        /// <summary>
        /// Distinct MepSupport values of the selected hangers decide the shape. One value gives
        /// that value, any ANY or no hangers give ANY, and two or more specific shapes give None.
        /// Hangers are resolved in the host document; ids not found there are skipped.
        /// </summary>
        private MepSystemShape GetShapeType()
        {
            var shapies = SelectedHangersIds
                .Select(hId => UIDocument.Document.GetElement(hId) as DirectShape)
                .Where(h => h != null)
                .Select(ds => HangerParametersUtils.GetHangerProperties(ds).MepSupport)
                .Distinct();

            if (shapies.Count() == 1)
                return shapies.First();
            if (shapies.Contains(MepSystemShape.ANY)) 
                return MepSystemShape.ANY;
            if (shapies.Count() == 0)
                return MepSystemShape.ANY;

            return MepSystemShape.None;
        }
        /// <summary>
        /// Returns true only with at least two runs when some run after the first is not reached by
        /// traversing the first's run. Example: A and B connected, C elsewhere gives true; A and B
        /// only gives false.
        /// </summary>
        private bool IsNotSameRunElements(List<Element> selectedGalrinix)
        {
            if (selectedGalrinix.Count <= 1)
            {
                return false;
            }
            var runIds = new HashSet<ElementId>(selectedGalrinix.FirstOrDefault().TraverseConnectedAlongRun(considerInsulation: true).Select(e => e.Id));
            return selectedGalrinix.Skip(1).Any(e => !runIds.Contains(e.Id));
        }

        /// <summary>
        /// Frees the document binding only when nothing is selected, so the next pick may bind to a
        /// different document.
        /// </summary>
        private void ClearLimitations()
        {
            if (selectedHangersIds.Count == 0 && selectedGalrinixIds.Count == 0)
            {
                currentDocument = null;
            }
        }

        #region Helpers

        private MepAndHangerFilter GetMepAndHangerFilter(bool isSelectionRestricted, bool isOnlyHangers, HangerAssignmentTypes hangerAssignmentType)
        {
            var filter = MepAndHangerFilter.GetInstance(isSelectionRestricted, isOnlyHangers, hangerAssignmentType);
            filter.AllowLinkedModels = IsLinkedMode;

            // The filter is limited to the bound document only after a first pick has set it.
            if (currentDocument != null)
            {
                filter.LimitedBy = SelectionDocument;
            }

            return filter;
        }

        /// <summary>
        /// Hides the old bar first, then clears colors and selection. ClearLimitations then finds
        /// both lists empty and unbinds the document before the new bar is shown.
        /// </summary>
        private void ResetOptionBar(EditAssignmentOptionBar newOptionBar)
        {
            RibbonController.HideOptionsBar();
            revitViewController.ResetAll();
            ClearSelection();
            ClearLimitations();
            RibbonController.ShowOptionsBar(newOptionBar);
        }

        #endregion

        #endregion
    }
}
