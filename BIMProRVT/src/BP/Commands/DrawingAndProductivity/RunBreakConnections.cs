/*
 * Breaks every MEP connection on a set of elements inside one Revit transaction and reports how it
 * went. RunMethod uses the current selection, or falls back to the pick loop in
 * BreakConnectionsSelectionMode, which is filtered by BreakConnectionsSelectionFilter. For each
 * connector of each element, it disconnects every connected reference. Per-pair and per-connector
 * failures are caught and collected rather than aborting, so partial results still commit. After
 * the transaction, the collected lists decide which error or success dialogs appear. Whenever
 * RunMethod itself returns, it returns Result.Succeeded, so failures surface only through dialogs
 * and the log.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Elements;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using ProductivityTools_Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using BRADELIA.WPF.Dialogs;
using CydeVio.Dialogs.ViewModels.Message;
using System.Windows;

using System.Windows.Controls;

namespace BP.Commands.DrawingAndProductivity
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunBreakConnections : IBIMProCommand
    {
        /// <summary>
        /// Passed to the ribbon button as its tooltip through Button.
        /// </summary>
        internal static string ToolTipDes = "The Break Connections command allows you to disconnect selected MEP elements such as Pipes, Conduits, and Ducts from each other." +
            "This command is the opposite of \"Fix Connections\" and is useful for modifying or reconfiguring your model.\n\n" +
            "How to Use:\n" +
            "1. Select the elements you want to disconnect.\n" +
            "2. The tool will automatically break the connections between the selected elements.";

        /// <summary>
        /// Getter-only auto-properties that are never assigned in this class, so this and the next
        /// two return false.
        /// </summary>
        internal override bool RequireNetwork { get; }

        internal override bool RequireJob { get; }

        internal override bool RequirePackage { get; }

        /// <summary>
        /// A new stacked button is built on each access; Order 5.0 places it just ahead of Fix
        /// Connections (5.1) in the same "Productivity Tools" group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Break\nConnections",
            ButtonID = Name,
            GroupName = "Productivity Tools",
            Order = 5.0,
            SmallIcon = EmbeddedResource.BreakConnections_16.IntPtr,
            LargeIcon = EmbeddedResource.BreakConnections_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.BreakConnections_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.BreakConnections_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        private protected override Result RunMethod()
        {
            List<Element> elementsToProcess = Selections.GetSelectedElements(ActiveUIDoc, true);

            if (!elementsToProcess.Any())
            {
                // With nothing preselected the user picks interactively; an empty result (cancel
                // or declining to retry) ends the command quietly with Succeeded.
                elementsToProcess = BreakConnectionsSelectionMode();

                if (!elementsToProcess.Any())
                {
                    return Result.Succeeded;
                }
            }
            // Initialize lists to track success and failure
            List<string> failed_disconnects = new List<string>();
            // failed_disconnects holds one text entry per connector pair that threw on
            // DisconnectFrom. Revit_Error_Disconnects holds ids of elements whose connector
            // handling threw outside that inner try. passed_disconnect holds the distinct ids of
            // both owners of every successful disconnect.
            List<string> Revit_Error_Disconnects = new List<string>();
            List<string> passed_disconnect = new List<string>();
            using (Transaction t = new Transaction(Doc, "Break Connections"))
            {
                t.Start();
                try
                {
                    foreach (Element selectedElement in elementsToProcess)
                    {
                        // This enumeration sits outside the per-connector try, so an exception
                        // here reaches the outer catch and rolls back the whole transaction.
                        foreach (Connector connector in selectedElement.GetConnectorsSortedById(false, true))
                        {
                            try
                            {
                                if (connector.IsConnected)
                                {
                                    foreach (Connector connected in connector.AllRefs)
                                    {
                                        try
                                        {
                                            connector.DisconnectFrom(connected);
                                            // Contains keeps each id once in passed_disconnect;
                                            // both the selected element and the element on the
                                            // other side are recorded.
                                            if (!passed_disconnect.Contains(selectedElement.Id.ToString()))
                                                passed_disconnect.Add(selectedElement.Id.ToString());

                                            if (!passed_disconnect.Contains(connected.Owner.Id.ToString()))
                                                passed_disconnect.Add(connected.Owner.Id.ToString());
                                        }
                                        catch (Exception ex)
                                        {
                                            // Entry format is "element-connector owner-connector";
                                            // for example, element 1234 connector 1 to element
                                            // 5678 connector 2 gives "1234-1 5678-2".
                                            failed_disconnects.Add($"{selectedElement?.Id}-{connector?.Id} {connected?.Owner?.Id}-{connected?.Id}");
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The element is reported only if none of its earlier disconnects
                                // succeeded; the same id can be added once per failing connector.
                                if (!passed_disconnect.Contains(selectedElement.Id.ToString()))
                                    Revit_Error_Disconnects.Add(selectedElement.Id.ToString());

                            }
                        }
                    }
                    // Commit happens once after all elements, keeping every disconnect that
                    // succeeded even when others failed.
                    t.Commit();
                }
                catch (Exception ex)
                {
                    // Only exceptions that escape the inner catches land here, and they undo every
                    // disconnect made in this run.
                    t.RollBack();
                    Log.Instance.Error(ex);
                    TaskDialog.Show("Error", "Error in Break Connections:\n" + ex.Message);
                }
            }
            if (failed_disconnects.Count > 0 || Revit_Error_Disconnects.Count > 0)
            {
                // The two checks are independent, so both the internal-error dialog and the
                // failed-pairs dialog can appear in one run.
                if (Revit_Error_Disconnects.Count > 0)
                {
                    Log.Instance.Error("Failed to break connections for element(s) " + string.Join(" | ", Revit_Error_Disconnects));
                    TaskDialog.Show("Revit Internal Error", "Could not complete the Break connections operation due to a Revit internal error.");
                }
                if (failed_disconnects.Count > 0)
                {
                    Log.Instance.Error("Failed to break connections for " + string.Join(" | ", failed_disconnects));
                    TaskDialog.Show("Error", "Failed Disconnects Occurred\n" + string.Join("\n", failed_disconnects));
                }

            }
            else
            {
                TaskDialog.Show("Success", "Break Connections Successfully Completed");
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Repeats PickObjects until the pick yields elements or the user gives up. PickObjects
        /// throwing, as on Cancel, returns the list as it stands, which is empty at that point.
        /// Declining the retry dialog also returns the empty list.
        /// </summary>
        private List<Element> BreakConnectionsSelectionMode()
        {
            List<Element> elements = new List<Element>();

            while (true)
            {
                IList<Reference> refs;
                try
                {
                    refs = ActiveUIDoc.Selection.PickObjects(ObjectType.Element,
                        new BreakConnectionsSelectionFilter(),
                        "Select one or more elements to disconnect. Click Finish to complete or Cancel to exit.");
                }
                catch
                {
                    return elements;
                }

                // The picked references are turned into their elements by id.
                elements = BradeLia.Revit.Utilities.ElementSelections.GetElements(Doc, refs.Select(r => r.ElementId));

                if (elements.Any())
                    break;
                else
                {
                    BradeLiaMessageDlg messageDlg = new BradeLiaMessageDlg(
                        new BradeLiaMessage_ViewModel(
                            "Break Connections",
                            "No Elements Selected\nPlease select one or more elements to disconnect.",
                            "Break Connection",
                            "Click OK to continue working with Break Connections, or Cancel to exit the command.",
                            null, null, null, null
                        ));
                    messageDlg.ShowDialog();

                    // A null or false DialogResult ends the loop with an empty list; true loops
                    // back to picking.
                    if (!messageDlg.DialogResult.GetValueOrDefault())
                        break;
                }
            }

            return elements;
        }
    }
    /// <summary>
    /// Admits any element whose GetFormType result is not IsAccessory. AllowReference always
    /// returns false, so sub-element references are never accepted.
    /// </summary>
    internal class BreakConnectionsSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            var fromType = elem.GetFormType();

            return !fromType.IsAccessory();
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }

    }
}
