/*
 * Runs interactive Revit pick sessions that build a selection of hangers (DirectShapes for which
 * IsHanger holds) and the GalriNix they list, plus a separate list of GalriNix queued for
 * reassignment. Each public Start method wraps a pick routine in StartAction or
 * StartActionTwoMods. These show an option bar and repeat the pick until it throws, then read the
 * bar's state to choose Succeeded or Cancelled. The pick routines share the selection lists, the
 * linked-mode flag and a document lock. The first pick sets the lock and ClearLimitations releases
 * it once nothing is selected. Each accepted pick toggles elements in or out of a list and
 * recolors the view through the ViewController. Thin lines are switched off for the length of a
 * session and restored afterwards.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Ribbon;
using DirectShapeControl.Utils.Filters;
using DirectShapeControl.UI.Bars;
using BradeLia.Revit.Extensions;
using BradeLia.Traversal.Revit;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.UI.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Galrinix;
using Galrinix.Revit.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Interfaces;

namespace DirectShapeControl.Utils.Controllers
{
  internal class EditAssignmentViewController : IDisposable
  {
    /// <summary>
    /// Owns the color overrides applied during picking. Sessions reset them through ResetAll or
    /// ResetColorChanges, and Dispose releases it.
    /// </summary>
    private ViewController revitViewController;

    /// <summary>
    /// GalriNix queued by PickGalrinix, kept apart from selectedGalrinix so the add and remove
    /// steps can compare the two.
    /// </summary>
    private List<Element> galrinixToReassign;

    private List<Element> selectedGalrinix;

    /// <summary>
    /// Ids in the hanger document of the locked HangerDocumentInfo, derived from the selected
    /// GalriNix or picked directly in the second mode.
    /// </summary>
    private List<ElementId> selectedHangersIds;

    /// <summary>
    /// Document lock: null until the first pick fixes the host/link pair that later picks and
    /// filters are limited to.
    /// </summary>
    private HangerDocumentInfo currentDocument;

    public UIDocument UIDocument { get; private set; }


    public IEnumerable<Element> GalrinixToReassign => this.galrinixToReassign;

    public IEnumerable<ElementId> SelectedHangersIds => this.selectedHangersIds;

    public IEnumerable<Element> SelectedGalrinix => this.selectedGalrinix;

    private bool IsLinkedMode { get; set; }

    /// <summary>
    /// Falls back to a fresh host-only info when no lock is set, so a new instance is built on each
    /// read in that case.
    /// </summary>
    private HangerDocumentInfo SelectionDocument => currentDocument ?? new HangerDocumentInfo(UIDocument.Document);

    private List<ElementId> selectedGalrinixIds => selectedGalrinix.Select(p => p.Id).ToList();

    private List<Element> selectedHangers => selectedHangersIds.Select(hId => SelectionDocument.HangerDocument.GetElement(hId)).ToList();

    /// <summary>
    /// Union of GalriNix and resolved hangers; used as the set whose colors are cleared before a
    /// pick and highlighted after it.
    /// </summary>
    private List<Element> selectedHangerMepGroup => selectedGalrinix.Union(selectedHangers).ToList();

    public EditAssignmentViewController(UIDocument uIDocument)
    {
      UIDocument = uIDocument;
      revitViewController = new ViewController(UIDocument, null, null, null);
      // Initializes the lists so every Start method and property can read them before any pick.
      ClearSelection();
    }

    public void Dispose()
    {
      revitViewController.Dispose();
      // Nulling the controller means no method of this object may be used after Dispose.
      revitViewController = null;
    }

    internal Result StartSelectHangers(bool isSelectionRestricted = true)
    {
      // Does not clear the existing selection, so picks add to or remove from what an earlier
      // session left. includeGroup is false, so a picked MEP toggles only itself.
      return StartAction(() =>
      {
        PickHangersOrGalrinix(false, isSelectionRestricted, HangerAssignmentTypes.MUlTIPLE);
      },
      false, isLinkedSwitchMode: true);
    }
    internal Result StartSelectHangersGroupViaTwoMods(bool isFinal = false)
    {
      // Colors are kept (resetColors false) while switching between the two modes. Only the picked
      // GalriNix are un-colored at the end, and only when the session was not cancelled.
      Result rs = StartCustomSelectHangersGroupViaTwoSelectionMods(isFinal, string.Empty, true, HangerAssignmentTypes.MUlTIPLE, false, HangerAssignmentTypes.MUlTIPLE, false);
      if (rs != Result.Cancelled && selectedGalrinix.Any()) {
        this.revitViewController.ResetColorChanges(selectedGalrinix, SelectionDocument.LinkInstance);
      }

      return rs;
        }

    internal Result StartSelectHangersGroup(bool isFinal = false)
    {
      // Linked-mode switching is offered only when the session is not the final step.
      return this.StartCustomSelectHangersGroup(isFinal, string.Empty, true, !isFinal, HangerAssignmentTypes.MUlTIPLE);
    }
    internal Result StartCustomSelectHangersGroup(bool isFinal = false, string customFinalStepText = null, bool isSelectionRestricted = false, bool isLinkedSwitchMode = false, HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
    {
      // Starts from an empty selection, unlike StartSelectHangers.
      ClearSelection();
      return StartAction(() =>
      {
        PickHangersOrGalrinix(true, isSelectionRestricted, hangerAssignmentTypes);
      },
      isFinal, customStepText: customFinalStepText, isLinkedSwitchMode: isLinkedSwitchMode);
    }

    internal Result StartCustomSelectAlignmentFirstStep(bool isFinal = false, string customFinalStepText = null, bool isSelectionRestricted = true, bool isLinkedSwitchMode = true, HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
    {
      ClearSelection();
      return StartAction(() =>
      {
        // The ParallelFilter is built on every pick from the current selectedGalrinix, so each
        // further pick is checked against what is already chosen.
        PickHangersOrGalrinix(true, isSelectionRestricted, hangerAssignmentTypes, new ParallelFilter(selectedGalrinix));
      },
      isFinal, customStepText: customFinalStepText, isAligmentFunctionality: true, isLinkedSwitchMode: true);
    }

    internal Result StartCustomSelectAlignmentSecondStep(List<ElementId> ids, bool isFinal = false, string customFinalStepText = null, bool isSelectionRestricted = true, HangerAssignmentTypes hangerAssignmentTypes = HangerAssignmentTypes.MUlTIPLE)
    {
      ClearSelection();
      return StartAction(() =>
      {
        // Only ids from the first step can be picked, and isSingleSelection makes this a single
        // pick that returns without the loop.
        PickHangersOrGalrinix(true, isSelectionRestricted, hangerAssignmentTypes, AllowElementsFilter.GetInstance(ids));
      },
      isFinal, customStepText: customFinalStepText, isSingleSelection: true);
    }

    internal Result StartCustomSelectHangersGroupViaTwoSelectionMods(bool isFinal = false, string customFinalStepText = null, bool isSelectionRestrictedFirstMode = true, HangerAssignmentTypes hangerAssignmentTypeFirstMode = HangerAssignmentTypes.MUlTIPLE, bool isSelectionRestrictedSecondMode = false, HangerAssignmentTypes hangerAssignmentTypeSecomdMode = HangerAssignmentTypes.MUlTIPLE, bool resetColors = true)
    {
      return StartActionTwoMods(() =>
      {
        PickHangersOrGalrinix(true, isSelectionRestrictedFirstMode, hangerAssignmentTypeFirstMode);
      }, 
      () =>
      {
        PickHangers(isSelectionRestrictedSecondMode, hangerAssignmentTypeSecomdMode);
      },
      isFinal, customFinalStepText, resetColors);
    }

    internal Result StartSelectGalrinixToAddToHangers()
    {
      return StartAction(() =>
      {
        // Add mode: an empty range, plus the later strip of already selected GalriNix, keeps the
        // queue to new elements only.
        PickGalrinix();
      },
      true);
    }

    internal Result StartSelectGalrinixToRemoveFromHangers()
    {
      return StartAction(() =>
      {
        // Limits the pick to GalriNix that are already selected.
        PickGalrinix(selectedGalrinixIds);
      },
      true);
    }

    internal void ResetAllColors()
    {
      revitViewController.ResetAll();
    }

    /// <summary>
    /// Toggles each GalriNix the pick stands for, then drops any element without a location curve
    /// line, so only line-based elements remain in the list.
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
    /// Toggles hangerMep by integer id. When includeConnections is set, every element along its run
    /// follows the new state. Example: with {A} selected, picking B adds B and any run neighbours
    /// not yet present. Picking A again removes A and any run neighbours that are present.
    /// </summary>
    private static void UpdateSelection(List<Element> preSelected, Element hangerMep, bool includeConnections)
    {
      var foundedSelected = preSelected.FirstOrDefault(p => p.Id.GetValue_Integer() == hangerMep.Id.GetValue_Integer());
      var isContainsSelected = foundedSelected != null;
      if (isContainsSelected)
      {
        preSelected.Remove(foundedSelected);
      }
      else
      {
        preSelected.Add(hangerMep);
      }

      if (!includeConnections)
      {
        return;
      }

      foreach (var pickedConnected in hangerMep.TraverseConnectedAlongRun())
      {
        var foundedElement = preSelected.FirstOrDefault(p => p.Id.GetValue_Integer() == pickedConnected.Id.GetValue_Integer());
        // The connected element is removed only when the pick was a deselection and added only
        // when it was a selection; otherwise it is left as it was.
        if (foundedElement != null && isContainsSelected)
        {
          preSelected.Remove(foundedElement);
        }
        else if (foundedElement == null && !isContainsSelected)
        {
          preSelected.Add(pickedConnected);
        }
      }
    }

    private IEnumerable<Element> GetNewGalrinix(Element pickedElement)
    {
      var galrinix = new List<Element>();
      // A hanger yields the GalriNix it lists, a MEP yields itself, and anything else yields nothing.
      if (pickedElement is DirectShape && ((DirectShape)pickedElement).IsHanger())
      {
        var hangerGalrinix = HangerParametersUtils.GetHangerProperties((DirectShape)pickedElement).MepIds
          .Select(intPId => SelectionDocument.MepDocument.GetElement(intPId));

        galrinix.AddRange(hangerGalrinix);
      }
      else if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(pickedElement))
      {
        galrinix.Add(pickedElement);
      }

      return galrinix;
    }

    private IEnumerable<Element> GetNewGalrinixGroup(Element pickedElement)
    {
      // Unlike GetNewGalrinix, a picked MEP here expands through its aligned hangers rather than
      // yielding itself.
      var elements = new List<Element>();
      if (pickedElement is DirectShape && ((DirectShape)pickedElement).IsHanger())
      {
        elements.Add(pickedElement);
      }

      else if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(pickedElement))
      {
        // A MEP stands for every hanger aligned to it. The result is the distinct union of those
        // hangers' GalriNix. So a MEP with no aligned hangers yields nothing, and picking one pipe can
        // bring in others that share a hanger.
        var hangers = HangerParametersUtils.GetAlignedProperties(pickedElement, SelectionDocument).AlignedDirectShapesUniqueId.ToList()
          .Select(hId => SelectionDocument.HangerDocument.GetElement(hId));
        elements.AddRange(hangers);
      }

      // A picked hanger contributes its own MepIds; ids from several hangers are made distinct
      // before being resolved in the MEP document.
      var hangerGalrinixIds = new List<string>();
      foreach (Element element in elements)
      {
        if (element is DirectShape directShape)
        {
          hangerGalrinixIds.AddRange(HangerParametersUtils.GetHangerProperties(directShape).MepIds);
        }
      }
      return hangerGalrinixIds
        .Distinct()
        .Select(intPId => SelectionDocument.MepDocument.GetElement(intPId));
    }

    /// <summary>
    /// Restores thin lines, colors and the option bar in finally, whichever way the session ends.
    /// </summary>
    private Result StartAction(Action action, bool isFinal, string customStepText = null, bool isSingleSelection = false, bool isAligmentFunctionality = false, bool isLinkedSwitchMode = false)
    {
      // Saved before the try so finally can restore the user's setting.
      bool areThinLinesEnabled = ThinLinesOptions.AreThinLinesEnabled;
      EditAssignmentOptionBar optionBar = new EditAssignmentOptionBar(isFinal, customStepText, isSingleSelection, false, IsLinkedMode, isLinkedSwitchMode);
      Result result;
      try
      {
        ThinLinesOptions.AreThinLinesEnabled = false;
        RibbonController.ShowOptionsBar(optionBar);
        if (isAligmentFunctionality)
        {
          optionBar.Next_Button.IsEnabled = false;
        }

        if (isSingleSelection)
        {
          // A single pick: an exception from it goes to the outer catch, which decides the result
          // from the bar state.
          action();

          return Result.Succeeded;
        }

        // Ends only by an exception: each completed pick loops back for the next.
        while (true)
        {
          try
          {
            action();

            if (isAligmentFunctionality)
            {
              optionBar.Next_Button.IsEnabled = IsNotSameRunElements(this.selectedGalrinix);
            }
          }
          catch (Exception)
          {
            // Any state other than LINKED_SWITCH rethrows, so the outer catch ends the session.
            if (optionBar.State != EditAssignmentOptionBarState.LINKED_SWITCH)
              throw;

            // Flips linked mode and rebuilds the bar. ResetOptionBar also clears the selection and
            // the document lock, so picks in the new mode start fresh.
            IsLinkedMode = optionBar.IsLinked;
            optionBar = new EditAssignmentOptionBar(isFinal, customStepText, false, false, IsLinkedMode, isLinkedSwitchMode);

            ResetOptionBar(optionBar);

            if (isAligmentFunctionality)
            {
              optionBar.Next_Button.IsEnabled = IsNotSameRunElements(this.selectedGalrinix);
            }
            continue;
          }
        }
      }
      catch (Exception)
      {
        // Success needs the FINISH state on a final step and EDIT otherwise; any other state, such
        // as a cancel, yields Cancelled.
        if ((isFinal && optionBar.State != EditAssignmentOptionBarState.FINISH)
          || (!isFinal && optionBar.State != EditAssignmentOptionBarState.EDIT))
        {
          result = Result.Cancelled;
        }else{
          result = Result.Succeeded;
        }
      }
      finally
      {
        ThinLinesOptions.AreThinLinesEnabled = areThinLinesEnabled;
        revitViewController.ResetAll();
        RibbonController.HideOptionsBar();
      }

      return result;
    }
  
  private void ClearSelection()
    {
      this.galrinixToReassign = new List<Element>();
      this.selectedGalrinix = new List<Element>();
      this.selectedHangersIds = new List<ElementId>();
    }

    /// <summary>
    /// Same session contract as StartAction, but with two pick modes and no try/finally. TryRun
    /// turns each pick's exception into a value, and the bar state then decides whether to switch
    /// link mode, clear, change mode or stop.
    /// </summary>
    private Result StartActionTwoMods(Action firstAction, Action secondAction, bool isFinal, string customStepText = null, bool resetColors = true)
    {
      bool areThinLinesEnibled = ThinLinesOptions.AreThinLinesEnabled;
      ThinLinesOptions.AreThinLinesEnabled = false;
      Action lastAction = firstAction;
      EditAssignmentOptionBar editAssignmentOptionBar = 
        new EditAssignmentOptionBar(isFinal, customStepText, false, true, IsLinkedMode, true);
      Result result = Result.Succeeded;
      RibbonController.ShowOptionsBar(editAssignmentOptionBar);

      while (true)
      {
        // Finish is only enabled while at least one hanger is selected.
        editAssignmentOptionBar.Finish_Button.IsEnabled = selectedHangersIds.Any();
        if (!this.TryRun(lastAction, out var exception))
        {
          if (editAssignmentOptionBar.State == EditAssignmentOptionBarState.LINKED_SWITCH)
          {
            IsLinkedMode = editAssignmentOptionBar.IsLinked;
            editAssignmentOptionBar = new EditAssignmentOptionBar(isFinal, customStepText, false, true, IsLinkedMode, true);
            // Keeps lastAction, so the session stays in the current mode after the link switch.
            ResetOptionBar(editAssignmentOptionBar, resetColors);
            continue;
          }

          // CLEAR empties the GalriNix and hanger lists, but not the reassignment queue or the
          // lock, and returns to the first mode. A cancel exception with CLEAR falls through to
          // the break below.
          if (editAssignmentOptionBar.State == EditAssignmentOptionBarState.CLEAR && !(exception is Autodesk.Revit.Exceptions.OperationCanceledException))
          {
            selectedGalrinix = new List<Element>();
            selectedHangersIds = new List<ElementId>();
            if (resetColors) {
              revitViewController.ResetAll();
            }

            lastAction = firstAction;
          }
          else if (editAssignmentOptionBar.State != EditAssignmentOptionBarState.SWITCH || exception is Autodesk.Revit.Exceptions.OperationCanceledException)
          {
            break;
          }
          else if (editAssignmentOptionBar.State == EditAssignmentOptionBarState.SWITCH && !(exception is Autodesk.Revit.Exceptions.OperationCanceledException))
          {
            selectedGalrinix = new List<Element>();
            selectedHangersIds = new List<ElementId>();
            if (resetColors) {
              revitViewController.ResetAll();
            }

            // SWITCH always moves to the second mode, after clearing what the first mode picked.
            lastAction = secondAction;
          }
        }
      }

      // Result starts as Succeeded and becomes Cancelled unless the bar is in FINISH (final) or
      // EDIT (not final).
      if ((isFinal && editAssignmentOptionBar.State != EditAssignmentOptionBarState.FINISH) || (!isFinal && editAssignmentOptionBar.State != EditAssignmentOptionBarState.EDIT))
      {
        result = Result.Cancelled;
      }

      if (resetColors) {
        this.revitViewController.ResetAll();
      }

      RibbonController.HideOptionsBar();   
      ThinLinesOptions.AreThinLinesEnabled = areThinLinesEnibled;
      
      return result;
    }

    private bool TryRun(Action action, out Exception exception)
    {
      try
      {
        action.Invoke();
        exception = null;
        return true;
      }
      catch (Exception e)
      {
        exception = e;
        return false;
      }
    }

    /// <summary>
    /// Shared pick for hangers or GalriNix. It resolves the pick, locks its document, toggles the
    /// GalriNix it stands for, rebuilds the hanger ids and recolors the view.
    /// </summary>
    private void PickHangersOrGalrinix(bool includeGroup, bool isSelectionRestricted, HangerAssignmentTypes hangerAssignmentType, ISelectionFilter AdditionalFilter = null)
    {
      ISelectionFilter selectionFilter = GetMepAndHangerFilter(isSelectionRestricted, false, hangerAssignmentType);
      if (AdditionalFilter != null)
      {
        // The extra filter is combined with the base one.
        selectionFilter = new CombinedSelectionFilter(selectionFilter, AdditionalFilter);
      }

      var selectedReference = UIDocument.Selection.PickObject(IsLinkedMode ? ObjectType.LinkedElement : ObjectType.Element, selectionFilter);
      // Read right after the pick; the Ctrl state decides whether run connections are toggled too.
      bool isShiftPressed = KeyboardUtils.IsCtrlPressed;

      var pickedElement = GetElementAndSetRestrcitions(selectedReference);
      // Only a hanger, or an element from the locked MEP document, changes the selection; anything
      // else just releases the lock if nothing is selected.
      if (!(pickedElement is DirectShape directShape && directShape.IsHanger()) && pickedElement?.Document?.Equals(SelectionDocument?.MepDocument) != true)
      {
        ClearLimitations();
        return;
      }

      // Clears the old group's colors before the group changes, so deselected elements do not keep
      // their highlight.
      revitViewController.ResetColorChanges(selectedHangerMepGroup, SelectionDocument.LinkInstance);

      UpdateCurrentSelection(selectedGalrinix, pickedElement, isShiftPressed, includeGroup);

      // Hangers are always derived again from the selected GalriNix. Ids that no longer resolve in the
      // hanger document are dropped.
      var hangersIds = selectedGalrinix.SelectMany(p => HangerParametersUtils.GetAlignedProperties(p, SelectionDocument).AlignedDirectShapesUniqueId).Distinct();
      selectedHangersIds = hangersIds
          .Select(stringHId => SelectionDocument.HangerDocument.GetElement(stringHId)?.Id)
          .Where(id => id != null)
          .ToList();

      revitViewController.HighlightPrimaryElement(selectedHangers, selectedGalrinix, SelectionDocument.LinkInstance);

      ClearLimitations();
    }

    /// <summary>
    /// Second mode: picks hangers directly and keeps selectedGalrinix in step. Only the first
    /// GalriNix a hanger lists is tracked.
    /// </summary>
    private void PickHangers(bool isSelectionRestricted, HangerAssignmentTypes hangerAssignmentType)
    {
      var filter = GetMepAndHangerFilter(isSelectionRestricted, true, hangerAssignmentType);
      var reference = UIDocument.Selection.PickObject(IsLinkedMode ? ObjectType.LinkedElement : ObjectType.Element, filter);
      var pickedElement = GetElementAndSetRestrcitions(reference);
      var mep = GetNewGalrinixGroup(pickedElement).FirstOrDefault();
      // Deselecting a hanger drops its GalriNix only when no other selected hanger is still
      // aligned to it.
      if (selectedHangersIds.Contains(pickedElement.Id))
      {
        revitViewController.ResetColorChanges(new List<Element> { pickedElement }, SelectionDocument.LinkInstance);
        selectedHangersIds.Remove(pickedElement.Id);
        var selectedHangerIds = HangerParametersUtils.GetAlignedProperties(mep, SelectionDocument)
          .AlignedDirectShapesUniqueId.Select(stringHId => pickedElement.Document.GetElement(stringHId)?.Id)
            .Where(id => id != null)
            .ToList();
        if (!selectedHangersIds.Intersect(selectedHangerIds).Any())
        {
          selectedGalrinix.RemoveAll(p => p.Id.GetValue_Integer() == mep.Id.GetValue_Integer());
        }
      }
      else
      {
        selectedHangersIds.Add(pickedElement.Id);
        revitViewController.HighlightPrimaryElement(new List<Element> { pickedElement }, new List<Element>(), SelectionDocument.LinkInstance);
        // The GalriNix is added once even when several picked hangers share it.
        if (!selectedGalrinix.Any(p => p.Id.GetValue_Integer() == mep.Id.GetValue_Integer()))
        {
          selectedGalrinix.Add(mep);
        }
      }

      ClearLimitations();
    }

    private void PickGalrinix()
    {
      PickGalrinix(new List<ElementId>());
    }

    /// <summary>
    /// selectRange limits which GalriNix may be picked: empty in add mode, the selected ids in
    /// remove mode.
    /// </summary>
    private void PickGalrinix(IEnumerable<ElementId> selectRange)
    {
      revitViewController.ResetColorChanges(selectedHangerMepGroup, SelectionDocument.LinkInstance);
      revitViewController.HighlightPrimaryElement(selectedHangerMepGroup, galrinixToReassign, SelectionDocument.LinkInstance);
      // The shape type comes from the selected hangers, so only GalriNix matching their supported
      // shape are pickable.
      var filter = MepFilter.GetInstance(GetShapeType(), selectRange.Select(id => id.GetValue_Integer()), false);
      filter.AllowLinkedModels = IsLinkedMode;

      // Limits picks to the locked MEP document only once a lock exists.
      if(currentDocument != null)
      {
        filter.LimitedBy = SelectionDocument.MepDocument;
      }

      var selectedReference = UIDocument.Selection.PickObject(IsLinkedMode ? ObjectType.LinkedElement : ObjectType.Element, filter);
      bool isShiftPressed = KeyboardUtils.IsCtrlPressed;

      var pickElement = GetElementAndSetRestrcitions(selectedReference);
      // A pick from any other document is ignored.
      if (pickElement?.Document?.Equals(SelectionDocument?.MepDocument) == true)
      {
        revitViewController.ResetColorChanges(galrinixToReassign, SelectionDocument.LinkInstance);

        UpdateCurrentSelection(galrinixToReassign, pickElement, isShiftPressed, false);
        // In add mode, GalriNix that are already selected are stripped back out, so they cannot be
        // queued a second time.
        if (!selectRange.Any())
        {
          galrinixToReassign.RemoveAll(p => selectedGalrinixIds.Select(spId => spId.GetValue_Integer()).Any(intId => intId == p.Id.GetValue_Integer()));
        }
      }

      ClearLimitations();
    }

    /// <summary>
    /// Resolves a Reference to its element and sets the document lock if none is set yet. A linked
    /// pick locks to that link. A hanger locks to its snapped link, or to the host when not
    /// snapped. Anything else locks to the host.
    /// </summary>
    private Element GetElementAndSetRestrcitions(Reference elementReference)
    {
      Element element = UIDocument.Document.GetElement(elementReference);
      if (elementReference.LinkedElementId != null && element is RevitLinkInstance linkInstance)
      {
        var linkDocument = linkInstance.GetLinkDocument();
        if (currentDocument == null)
        {
          currentDocument = new HangerDocumentInfo(UIDocument.Document, linkDocument, linkInstance);
        }

        // The element is read from the link document, so the caller gets the linked element rather
        // than the link instance.
        element = linkDocument.GetElement(elementReference.LinkedElementId);
      }
      else if(element is DirectShape directShape && directShape.IsHanger() && currentDocument == null){
        var hanger = HangerParametersUtils.GetHangerProperties(directShape);
        if(hanger.IsLinkedModelSnapped){
          var hangerLinkInstance = UIDocument.Document.GetElement(hanger.LinkedModel) as RevitLinkInstance;
          var linkDocument = hangerLinkInstance.GetLinkDocument();

          currentDocument = new HangerDocumentInfo(UIDocument.Document, linkDocument, hangerLinkInstance);
        }else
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
    /// Maps the selected hangers' MepSupport values to one shape. One distinct value gives that
    /// value, ANY is included gives ANY, no hangers gives ANY, and otherwise None. Example: two
    /// different shapes, neither ANY, gives None.
    /// </summary>
    private MepSystemShape GetShapeType()
    {
      // Hanger ids are resolved in the host document, so hangers not found there are skipped.
      var linkedModelTypes = this.SelectedHangersIds
        .Select(hId => UIDocument.Document.GetElement(hId) as DirectShape)
        .Where(h => h != null)
        .Select(ds => HangerParametersUtils.GetHangerProperties(ds).MepSupport)
        .Distinct();

      if (linkedModelTypes.Count() == 1)
      {
        return linkedModelTypes.First();
      }
      else if (linkedModelTypes.Contains(MepSystemShape.ANY))
      {
        return MepSystemShape.ANY;
      }
      else if (linkedModelTypes.Count() == 0)
      {
        return MepSystemShape.ANY;
      }

      return MepSystemShape.None;
    }

    /// <summary>
    /// Fewer than two GalriNix return false. Otherwise, true when any element after the first is
    /// off the first element's run; e.g. [A, B] with B on A's run returns false.
    /// </summary>
    private bool IsNotSameRunElements(List<Element> selectedGalrinix)
    {
      if (selectedGalrinix.Count <= 1)
      {
        return false;
      }

      var runIds = new HashSet<ElementId>(selectedGalrinix.FirstOrDefault().TraverseConnectedAlongRun().Select(e => e.Id));
      return selectedGalrinix.Skip(1).Any(e => !runIds.Contains(e.Id));
    }

    private void ClearLimitations()
    {
      // The document lock is released only once both hangers and GalriNix are empty.
      if (selectedHangersIds.Count == 0 && selectedGalrinixIds.Count == 0)
      {
        currentDocument = null;
      }
    }

    private MepAndHangerFilter GetMepAndHangerFilter(bool isSelectionRestricted, bool isOnlyHangers, HangerAssignmentTypes hangerAssignmentType)
    {
      var selectionFilter = MepAndHangerFilter.GetInstance(isSelectionRestricted, isOnlyHangers, hangerAssignmentType);
      // Linked mode decides whether linked elements are pickable, and an existing lock limits
      // picks to that document.
      selectionFilter.AllowLinkedModels = IsLinkedMode;
      if (currentDocument != null)
      {
        selectionFilter.LimitedBy = SelectionDocument;
      }

      return selectionFilter;
    }

    /// <summary>
    /// Hides the old bar and clears the selection before ClearLimitations, so the emptied lists
    /// release the lock before the new bar is shown.
    /// </summary>
    private void ResetOptionBar(EditAssignmentOptionBar newOptionBar, bool resetColors = true)
    {
      RibbonController.HideOptionsBar();
      if (resetColors) {
        revitViewController.ResetAll();
      }

      ClearSelection();
      ClearLimitations();
      RibbonController.ShowOptionsBar(newOptionBar);
    }
  }
}
