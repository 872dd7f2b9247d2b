/*
 * Repairs hangers with broken snapping by letting the user pick MEP elements in the view and
 * assigning them to every given hanger. FixHangers first runs the interactive pick loop outside
 * any transaction. If nothing is picked, every hanger is marked as an error and the result as
 * canceled. Otherwise each hanger's settings are rewritten inside one transaction. The class is
 * exported for MEF as a FixHangerAction and lists BrokenSnapping as its issue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.CorruptionManagement.Actions;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Ribbon;
using DirectShapeControl.Static;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.Utils;
using Galrinix.Revit.Filters;
using BradeLia.Logging;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Traversal.Revit;
using BradeLia.UI.Extensions;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.CorruptionManagement.Actions
{
    [Export(typeof(FixHangerAction))]
    public class FixSnapping : FixHangerAction
    {
        public override List<HangerIssue> Issues => new List<HangerIssue>()
        {
            HangerIssue.BrokenSnapping,
        };


        public override FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            var fixHangersInfo = new FixHangersInfo();
            var galrinix = PickGalrinix(document, hangers);
            if (galrinix.Any())
            {
                TransactionUtils.WrapInTransaction(document, () =>
                {
                   { fixHangersInfo = FixHangersSnapping(hangers, galrinix); }
                }, Constants.Transactions.FIX_SNAPPING);
            }
            else
            {
                // On the cancel path every given hanger counts as an error, so five hangers give
                // Error 5 and Success 0.
                fixHangersInfo.Error = hangers.Count();
                fixHangersInfo.IsCanceled = true;
            }

            return fixHangersInfo;
        }

        /// <summary>
        /// Lets the user toggle elements into a list until the pick call throws, as Revit does when
        /// the user cancels. Any exception ends the loop and returns the list as it stands. The
        /// finally block clears highlighting and hides the options bar on every exit.
        /// </summary>
        private List<Element> PickGalrinix(Document document, IEnumerable<DirectShape> hangers)
        {
            var picked = new List<Element>();
            var editAssignmentOptionBar = new EditAssignmentOptionBar(true, Constants.UI.PICK_GALRINIX_TO_FIX_SNAPPING_TEXT);
            var uiDocument = new UIDocument(document);
            var viewController = new ViewController(uiDocument, null, null, null);
            try
            {
                RibbonController.ShowOptionsBar(editAssignmentOptionBar);
                while (true)
                {
                    // Highlighting of the hangers and the picked elements is redrawn at the start
                    // of each pass, so it reflects the latest list.
                    viewController.HighlightPrimaryElement(hangers.Select(h => h.Id).ToList(),
                        picked.Select(m => m.Id).ToList());

                    // MepFilter limits which elements the user can pick.
                    var linkReference = uiDocument.Selection.PickObject(ObjectType.Element,
                        MepFilter.GetInstance());
                    // Ctrl is read just after the pick. When it is held, the elements connected
                    // along the run are toggled together with the picked one.
                    var shouldDeselectRunElements = KeyboardUtils.IsCtrlPressed;
                    var pickedElement = uiDocument.Document.GetElement(linkReference.ElementId);
                    var equalElement =
                        picked.FirstOrDefault(p => p.Id.GetValue_Integer() == pickedElement.Id.GetValue_Integer());
                    // Picking an element already in the list removes it, and elements are compared
                    // by integer id.
                    var shouldRemoveElement = equalElement != null;
                    // Colors of the current list are reset before the list changes, so an element
                    // removed in this pass does not keep its highlight.
                    viewController.ResetColorChanges(picked.Select(m => m.Id).ToList());
                    if (shouldRemoveElement)
                    {
                        picked.Remove(equalElement);
                    }
                    else
                    {
                        picked.Add(pickedElement);
                    }

                    if (shouldDeselectRunElements)
                    {
                        foreach (var pickedConnected in Traversal
                                     .TraverseConnectedAlongRun(pickedElement)
                                 )
                        {
                            var similarElement = picked.FirstOrDefault(p =>
                                p.Id.GetValue_Integer() == pickedConnected.Id.GetValue_Integer());
                            // Connected elements follow the picked one: if it was removed, those
                            // in the list are removed, and if it was added, those missing are
                            // added. Elements already in the resulting state are left alone.
                            if (similarElement != null &&
                                shouldRemoveElement)
                            {
                                picked.Remove(similarElement);
                            }
                            else if (similarElement == null &&
                                     !shouldRemoveElement)
                            {
                                picked.Add(pickedConnected);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return picked;
            }
            finally
            {
                viewController.ResetAll();
                RibbonController.HideOptionsBar();
            }
        }

        /// <summary>
        /// Every hanger receives the same MepIds, the UniqueIds of the picked elements.
        /// SnappingRequireUpdate is set to true before the settings are written back and the hanger
        /// is updated.
        /// </summary>
        private FixHangersInfo FixHangersSnapping(IEnumerable<DirectShape> hangers, List<Element> galrinix)
        {
            var fixHangersInfo = new FixHangersInfo();
            {
                foreach (var hanger in hangers)
                {
                    Action a = () =>
                    {
                        var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
                        new HangerBuilderManager(hanger.Document, hanger, hangerSettings);
                        // A hanger without an extractable transform counts as an error, and its
                        // settings are not changed.
                        if (HangerUtils.ExtractHangerTransform(hanger) != null)
                        {
                            hangerSettings.MepIds = galrinix.Select(m => m.UniqueId).ToList();
                            hangerSettings.SnappingRequireUpdate = true;
                            HangerParametersUtils.SetHangerProperties(hanger, hangerSettings);
                            HangerUtils.UpdateHanger(hanger);
                            fixHangersInfo.Success++;
                        }
                        else
                        {
                            fixHangersInfo.Error++;
                        }
                    };
                    // An exception in any step counts as one error for that hanger, and the loop
                    // continues with the next hanger.
                    ExceptionsExtensions.RunSafe(a, $"Fix snapping: fix snapping was failed for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.", () => { fixHangersInfo.Error++; });
                }
            }

            return fixHangersInfo;
        }
    }
}
