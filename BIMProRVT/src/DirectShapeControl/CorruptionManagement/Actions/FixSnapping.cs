/*
 * Lets the user pick MEP elements in Revit and re-attaches the given hangers to them, for hangers
 * with broken snapping. FixHangers first runs the interactive pick in PickGalrinix, which returns
 * a SelectedGroup holding the picked ids, their document and any link instance. If that group has
 * ids, FixHangersSnapping writes their UniqueIds and the link into each hanger's stored properties
 * and rebuilds the hanger, all inside one transaction. If nothing was picked, every hanger counts
 * as an error and the run is marked cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Ribbon;
using DirectShapeControl.Static;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;
using Galrinix.Revit.Filters;
using BradeLia.Common;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Traversal.Revit;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.CorruptionManagement.Actions
{
    /// <summary>
    /// Exported under the base type so CorruptionManager's composition container can find it and
    /// pick it for the issues it lists.
    /// </summary>
    [Export(typeof(FixHangerAction))]
    public class FixSnapping : FixHangerAction
    {
        /// <summary>
        /// Builds a new list on each read; this action only handles BrokenSnapping.
        /// </summary>
        public override List<HangerIssue> Issues => new List<HangerIssue>
        {
            HangerIssue.BrokenSnapping
        };

        public override FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            var fixHangersInfo = new FixHangersInfo();
            // Blocks until the user ends picking; the group can come from the host model or from
            // one linked model.
            var selectedGroup = PickGalrinix(document, hangers);
            
            // An empty pick means the user ended without choosing anything, so no transaction is
            // opened.
            if (selectedGroup.ElementIds.Any())
            {
                TransactionUtils.WrapInTransaction(document, () =>
                {
                    // The lambda replaces the outer result object, so the counts returned are
                    // those built inside the transaction.
                    fixHangersInfo = FixHangersSnapping(hangers, selectedGroup);
                }, Constants.Transactions.FIX_SNAPPING);
            }
            else
            {
                // Cancelling fails every hanger, e.g. 5 hangers give Error = 5 and Success = 0.
                fixHangersInfo.Error = hangers.Count();
                fixHangersInfo.IsCanceled = true;
            }

            return fixHangersInfo;
        }

        /// <summary>
        /// Runs the pick loop and returns the ids currently selected, together with the document
        /// they belong to and the link instance when they come from a link.
        /// </summary>
        private SelectedGroup PickGalrinix(Document document, IEnumerable<DirectShape> hangers)
        {
            var mepElements = new List<Element>();
            var isLinked = false;
            RevitLinkInstance linkInstance = null;
            var selectionDocument = document;
            var optionBar = new EditAssignmentOptionBar(true, Constants.UI.PICK_GALRINIX_TO_FIX_SNAPPING_TEXT, false, false, isLinked, true);
            var uiDocument = new UIDocument(document);
            var viewController = new ViewController(uiDocument);
            try
            {
                RibbonController.ShowOptionsBar(optionBar);
                // The loop has no normal exit: it ends only through an exception, which the outer
                // catch turns into the result.
                while (true)
                {
                    try
                    {
                        // Highlighting is redone on every pass so the colours follow each change
                        // made to mepElements below.
                        viewController.HighlightPrimaryElement(hangers.Cast<Element>().ToList(), mepElements,
                            linkInstance);
                        var filter = MepFilter.GetInstance(Galrinix.MepSystemShape.ANY);
                        filter.AllowLinkedModels = isLinked;
                        // In linked mode the user picks elements inside a link; otherwise only
                        // elements of the host document can be picked.
                        var mepReference = uiDocument.Selection.PickObject(isLinked ? ObjectType.LinkedElement : ObjectType.Element,filter);
                        // Ctrl is read right after the pick so it reflects the key state for this
                        // click.
                        var isChreckedKeyPressed = KeyboardUtils.IsCtrlPressed;
                        var pickedElement = ResolvePickedElement(uiDocument, mepReference, out var pickedElementLinkInstance);
                        // Picks from another document start a new selection, since all ids are
                        // resolved in one document.
                        if (!pickedElement.Document.Equals(selectionDocument))
                        {
                            viewController.ResetColorChanges(mepElements, linkInstance);
                            mepElements.Clear();
                            selectionDocument = pickedElement.Document;
                            linkInstance = pickedElementLinkInstance;
                        }
                        // For a linked pick, the selection document becomes the link's document,
                        // so later ids resolve there.
                        if (pickedElementLinkInstance != null)
                        {
                            linkInstance = pickedElementLinkInstance;
                            selectionDocument = pickedElementLinkInstance.GetLinkDocument();
                        }
                        // Ids are compared by integer value, since the elements may be different
                        // objects for the same id.
                        var selected =
                            mepElements.FirstOrDefault(p => p.Id.GetValue_Integer() == pickedElement.Id.GetValue_Integer());
                        var isElementAlreadyInList = selected != null;
                        // Colours are reset before the list changes so an element being removed
                        // does not stay highlighted.
                        viewController.ResetColorChanges(mepElements, linkInstance);
                        if (isElementAlreadyInList)
                        {
                            mepElements.Remove(selected);
                        }
                        else
                        {
                            mepElements.Add(pickedElement);
                        }

                        // With Ctrl, the whole run follows the picked element: if A was already
                        // selected, A and its selected run neighbours are removed; if A was new,
                        // its unselected neighbours are added.
                        if (isChreckedKeyPressed)
                        {
                            var connectedElements =
                                Traversal.TraverseConnectedAlongRun(
                                    pickedElement);
                            foreach (var pickedConnected in connectedElements)
                            {
                                var sameSystemElement = mepElements.FirstOrDefault(p =>
                                    p.Id.GetValue_Integer() == pickedConnected.Id.GetValue_Integer());
                                // Connected elements whose state does not match the picked
                                // element's previous state are left as they are.
                                if (sameSystemElement != null && isElementAlreadyInList)
                                {
                                    mepElements.Remove(sameSystemElement);
                                }
                                else if (sameSystemElement == null && !isElementAlreadyInList)
                                {
                                    mepElements.Add(pickedConnected);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Only the switch between host and linked picking is handled here; any
                        // other exception, such as cancelling PickObject, goes on to the outer
                        // catch.
                        if (optionBar.State != EditAssignmentOptionBarState.LINKED_SWITCH)
                        {
                            throw;
                        }

                        // The bar is rebuilt with the new linked flag so the next PickObject uses
                        // the matching object type and filter.
                        isLinked = optionBar.IsLinked;
                        optionBar = new EditAssignmentOptionBar(true, Constants.UI.PICK_GALRINIX_TO_FIX_SNAPPING_TEXT, false,
                            false, isLinked, true);
                        RibbonController.HideOptionsBar();
                        RibbonController.ShowOptionsBar(optionBar);
                    }
                }
            }
            catch
            {
                // Ending the pick returns what has been collected so far, which may be empty.
                return new SelectedGroup(selectionDocument, linkInstance, mepElements.Select(m => m.Id).ToList());
            }
            finally
            {
                // Runs on every exit, including a rethrow, so highlighting and the option bar are
                // always cleaned up.
                viewController.Dispose();
                RibbonController.HideOptionsBar();
            }
        }

        /// <summary>
        /// Turns a pick reference into the element it points at; for a linked pick it also returns
        /// the link instance through the out parameter.
        /// </summary>
        private Element ResolvePickedElement(UIDocument uIDocument, Reference mepReference, out RevitLinkInstance linkInstance)
        {
            linkInstance = null;

            var element = uIDocument.Document.GetElement(mepReference);

            // For a linked pick, the host document returns the link instance, and the real element
            // is looked up in the link's document.
            if (mepReference.LinkedElementId != null)
            {
                if (element is RevitLinkInstance pickedLinkInstance)
                {
                    linkInstance = pickedLinkInstance;
                    element = pickedLinkInstance.GetLinkDocument().GetElement(mepReference.LinkedElementId);
                }
            }

            return element;
        }

        /// <summary>
        /// Rewrites snapping data on each hanger and counts the outcomes; it must run inside an
        /// open transaction, since it sets parameters and updates hangers.
        /// </summary>
        private FixHangersInfo FixHangersSnapping(IEnumerable<DirectShape> hangers, SelectedGroup selectedGroup)
        {
            var fixHangersInfo = new FixHangersInfo();
            // Ids become UniqueIds in the group's document; ids that no longer resolve there are
            // dropped.
            var mepUniqueIds = selectedGroup.ElementIds.Select(id => selectedGroup.Document.GetElement(id)?.UniqueId)
                    .Where(uid => uid != null)
                    .ToList();

            foreach (var hanger in hangers)
            {
                Action action = () =>
                {
                    var settings = HangerParametersUtils.GetHangerProperties(hanger);
                    new HangerBuilderManager(hanger.Document, hanger, settings);
                    // A hanger without a stored transform cannot be rebuilt, so it only adds to
                    // Error.
                    if (HangerUtils.ExtractHangerTransform(hanger) != null)
                    {
                        settings.MepIds = mepUniqueIds;
                        // Null when the MEP elements are in the host model.
                        settings.LinkedModel = selectedGroup.LinkInstance?.UniqueId;
                        // Marks the stored snapping as stale, so the following update recomputes
                        // it against the new MEP elements.
                        settings.SnappingRequireUpdate = true;
                        HangerParametersUtils.SetHangerProperties(hanger, settings);
                        // Success grows only when the update reports Success; other statuses add
                        // to neither total.
                        fixHangersInfo.Success += HangerUtils.UpdateHanger(hanger).Status == Utils.Enums.DirectShapeStatus.Success ? 1 : 0;
                    }
                    else
                    {
                        fixHangersInfo.Error++;
                    }
                };
                // An exception in one hanger is logged and counted as an error, and the loop goes
                // on with the next hanger.
                ExceptionsExtensions.RunSafe(action, $"Fix snapping: fix snapping was failed for {hanger?.Id.GetValue_Integer() ?? null}.", () =>
                {
                    fixHangersInfo.Error++;
                });
            }
            return fixHangersInfo;
        }
    }
}
