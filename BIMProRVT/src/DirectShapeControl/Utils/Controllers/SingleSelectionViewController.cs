/*
 * Runs single interactive picks in the active Revit view: a point, a non-vertical beam, or a
 * hanger that matches HangerFilter settings. The last result is kept in SelectedElement and
 * SelectedPoint. Each Select method gives a pick step to StartAction, which shows a selection
 * option bar, runs the step and then resets view colours and hides the bar. A pick inside a linked
 * model resolves to the element in the link document. Dispose releases the ViewController made in
 * the constructor, so it belongs after the last selection.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Ribbon;
using static DirectShapeControl.Static.Constants.UI;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils.Filters;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;

namespace DirectShapeControl.Utils.Controllers;

internal class SingleSelectionViewController
{
    public UIDocument UIDocument { get; private set; }
    public Element SelectedElement
    {
        get { return selectedElement; }
    }

    public XYZ SelectedPoint
    {
        get { return selectedPoint; }
    }

    private Element selectedElement;
    private XYZ selectedPoint;
    private ViewController revitViewController;


    public SingleSelectionViewController(UIDocument uIDocument)
    {
        UIDocument = uIDocument;
        this.revitViewController = new ViewController(UIDocument);
        selectedElement = null;
        selectedPoint = null;
    }

    public void Dispose()
    {
        revitViewController.Dispose();
        revitViewController = null;
    }

    internal Result SelectPoint()
    {
        return StartAction(() => {
            PickPoint(OptionBarMsg.SelectDimensionsPointMsg);
        }, false, OptionBarMsg.SelectDimensionsPointMsg);
    }

    internal Result SelectBeamElement()
    {
        return StartAction(() => {
            SelectElement(false, new BeamFilter(UIDocument.Document), OptionBarMsg.SelectBeamSideMSg, false);
        }, false, OptionBarMsg.SelectBeamSideMSg);
    }

    internal Result SelectHanger(string toolTip, bool isSelectionRestricted = false, HangerAssignmentTypes hangerType = HangerAssignmentTypes.MUlTIPLE)
    {
        var res = StartAction(() => {
            SelectElement(false, HangerFilter.GetInstance(isSelectionRestricted, hangerType), toolTip, true);
        }, false, toolTip);
        return res;
    }


    private Result StartAction(Action action, bool selectDeselectMode, string toolTip)
    {
        SelectionOptionBar optionBar = new(toolTip, selectDeselectMode);
        try
        {
            RibbonController.ShowOptionsBar(optionBar);
            // When selectDeselectMode is true, the step repeats until it throws, for example when
            // the user ends picking. Every caller here passes false, so the step runs once.
            do
            {
                action();
            } while (selectDeselectMode == true);
        }
        catch (Exception)
        {
            // A pick that ends in an exception, such as a cancelled Revit pick, returns Cancelled
            // if the bar was cancelled or never used, or if no valid element and point are held.
            // Otherwise the exception is absorbed and the method returns Succeeded. A point pick
            // leaves selectedElement null, so any exception during SelectPoint gives Cancelled.
            if (optionBar.State == SelectionOptionBar.SelectionOptionBarState.CANCEL
                || optionBar.State == SelectionOptionBar.SelectionOptionBarState.INITIAL
                || selectedElement is null
                || !selectedElement.Id.IsValidAndExists(UIDocument.Document)
                || selectedPoint is null)
            {
                return Result.Cancelled;
            }
        }
        finally
        {
            // This runs on every exit path, so colour changes and the option bar are cleared
            // however the action ends.
            revitViewController.ResetAll();
            RibbonController.HideOptionsBar();
        }
        return Result.Succeeded;
    }

    private void PickPoint(string toolTip)
    {
        selectedPoint = UIDocument.Selection.PickPoint(toolTip);
    }

    private void SelectElement(bool selectDeselectMode, Autodesk.Revit.UI.Selection.ISelectionFilter filter, string selectionMessage, bool isHanger)
    {
        // Hangers are picked as whole elements. Other elements are picked as a point on the
        // element, and that point is stored from GlobalPoint below.
        var reference = isHanger ?
                UIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, filter, selectionMessage) :
                UIDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.PointOnElement, filter, selectionMessage);

        var elem = GetElementFromLinkedInstance(reference);

        // In select/deselect mode a pick toggles the selection. The first element is highlighted.
        // Picking it again clears the selection and its colour. Picking a different element resets
        // the old element's colour and makes the new one current.
        if (selectDeselectMode)
        {
            if (selectedElement == null)
            {
                selectedElement = elem;
                selectedPoint = reference.GlobalPoint;
                revitViewController.HighlightOnlyPrimaryElement(elem.Id);
            }
            else if (selectedElement.Id == elem.Id)
            {
                selectedElement = null;
                selectedPoint = null;
                revitViewController.ResetColorChanges(new List<ElementId>() { elem.Id });
            }
            else
            {
                revitViewController.ResetColorChanges(new List<ElementId>() { selectedElement.Id });
                selectedElement = elem;
                selectedPoint = reference.GlobalPoint;
            }
        }
        else
        {
            selectedElement = elem;
            selectedPoint = reference.GlobalPoint;
        }
    }

    private Element GetElementFromLinkedInstance(Reference reference)
    {
        // For a pick inside a linked model, the host document returns only the RevitLinkInstance,
        // so the element is fetched from the link document by LinkedElementId.
        var elem = UIDocument.Document.GetElement(reference.ElementId);
        var linkedInstance = elem as RevitLinkInstance;
        if (linkedInstance is not null)
        {
            elem = linkedInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
        }
        return elem;
    }


}
