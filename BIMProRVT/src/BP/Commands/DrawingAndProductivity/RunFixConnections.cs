/*
 * Reconnects MEP elements by passing them to ElementUtils.ReconnectConnectors inside one
 * transaction. runFixConnections filters the preselected ids through ValidatingElements. If fewer
 * than two elements remain, it runs a pick loop restricted by FixConnectionsSelectionFilter and
 * exits quietly if there are still fewer than two. ValidatingElements and the filter apply the
 * same rule: an element must have a category, and it is accepted if that category is in
 * allowedCategories or its GetFormType result is not IsAccessory. Errors are logged and return
 * Result.Failed, and an error inside the transaction also rolls it back and shows a dialog.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Elements;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using ElementUtils = ObroLix.HELPERS.ElementUtils;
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
using BradeLia.Revit.Extensions;
using BradeLia.Revit.ElementDistillation;

namespace BP.Commands.DrawingAndProductivity
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunFixConnections : IBIMProCommand
    {
        internal static string ToolTipDes = "The Fix Connections command allows you to automatically reconnect MEP elements such as Pipes, Conduits, and Ducts to another element's connector within a specified tolerance." +
            "This command is useful for ensuring that elements are properly connected, especially after modifications that may have caused slight misalignments.\n\n" +
            "How to Use:\n" +
            "1. Select the elements you want to reconnect.\n" +
            "2. The tool will automatically adjust and reconnect the selected elements to the nearest compatible connector within the specified tolerance.";

        /// <summary>
        /// Unlike Break Connections, these three requirements are expression-bodied and fixed at
        /// false.
        /// </summary>
        internal override bool RequireNetwork => false;

        internal override bool RequireJob => false;

        internal override bool RequirePackage => false;

        private protected override Result RunMethod()
        {
            return runFixConnections();
        }

        /// <summary>
        /// Order 5.1 places this button right after Break Connections (5.0) in the "Productivity
        /// Tools" group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Fix\nConnections",
            ButtonID = Name,
            GroupName = "Productivity Tools",
            Order = 5.1,
            SmallIcon = EmbeddedResource.FixConnections_16.IntPtr,
            LargeIcon = EmbeddedResource.FixConnections_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.FixConnections_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.FixConnections_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        /// <summary>
        /// The outer try catches errors raised before the transaction, such as during validation or
        /// picking, and returns Failed without a dialog.
        /// </summary>
        public Result runFixConnections()
        {
            try
            {
                // Reconnecting needs at least two elements, so a single preselected element also
                // triggers the pick loop.
                List<Element> elementsToProcess = ValidatingElements(ActiveUIDoc.Selection.GetElementIds());
                //This performs the fix selection mode when no elements a preselected.
                if (elementsToProcess.Count < 2)
                {
                    elementsToProcess = FixConnectionsSelectionMode();
                    if (elementsToProcess.Count < 2)
                    {
                        return Result.Succeeded;
                    }

                }

                using (Transaction t = new Transaction(Doc, "Fix Connections"))
                {
                    t.Start();
                    try
                    {
                        // All validated elements go to ReconnectConnectors in one call, so one
                        // exception rolls back every reconnection.
                        ElementUtils.ReconnectConnectors(Doc, elementsToProcess);
                        t.Commit();
                        TaskDialog.Show("Success", "Fix Connections Applied");
                    }
                    catch (Exception ex)
                    {
                        t.RollBack();
                        Log.Instance.Error(ex);
                        TaskDialog.Show("Error", "Error Occurred in Fix Connections\n" + ex.Message);
                        // Returning inside the using block still disposes the transaction after
                        // the rollback.
                        return Result.Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        //Selection mode for Fix connections.
        private List<Element> FixConnectionsSelectionMode()
        {
            List<Element> elements = new List<Element>();

            while (true)
            {
                IList<Reference> refs;
                try
                {
                    refs = ActiveUIDoc.Selection.PickObjects(ObjectType.Element,
                        new FixConnectionsSelectionFilter(),
                        "Select two or more elements to connect. Click finish to complete or Cancel to exit.");
                }
                catch
                {
                    // Cancelling returns whatever the previous pick left, which holds zero or one
                    // element, so runFixConnections then exits.
                    return elements;
                }

                // Picked ids go through the same validation as preselected ones, so the count of
                // two is checked on accepted elements only.
                elements = ValidatingElements(refs.Select(r => r.ElementId));

                if (elements.Count >= 2)
                    break;
                else
                {
                    BradeLiaMessageDlg messageDlg = new BradeLiaMessageDlg(
                    new BradeLiaMessage_ViewModel(
                        "Fix Connections",
                        "No Elements Selected\n Plese select one or more elements to reconnect",
                        "Fix Connections",
                        "Click OK to continue working with Fix Connections, or Cancel to exit the command.",
                        null, null, null, null
                    ));
                    messageDlg.ShowDialog();

                    // A null or false DialogResult returns the under-two list; true loops back to
                    // picking.
                    if (!messageDlg.DialogResult.GetValueOrDefault())
                        break;
                }
            }


            return elements;
        }

        /// <summary>
        /// Builds the list of acceptable elements from ids, preserving input order.
        /// </summary>
        private List<Element> ValidatingElements(IEnumerable<ElementId> initialElements)
        {
            List<Element> validElements = new List<Element>();

            foreach (ElementId id in initialElements)
            {
                Element element = Doc.GetElement(id);
                // Uncategorized elements are dropped before the category cast below.
                if (element.Category == null)
                {
                    continue;
                }
                // A listed category wins outright; for example, an element in OST_PipeAccessory is
                // kept even if its form type is an accessory, while an accessory-type element in
                // an unlisted category is dropped.
                if (allowedCategories.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer()))
                {
                    validElements.Add(element);
                }
                else
                {
                    if (!element.GetFormType().IsAccessory()) { validElements.Add(element); }
                }
            }

            return validElements;
        }
        /// <summary>
        /// Mirrors ValidatingElements so that interactive picks accept the same elements that
        /// validation keeps. AllowReference always returns false.
        /// </summary>
        internal class FixConnectionsSelectionFilter : ISelectionFilter
        {
            public bool AllowElement(Element elem)
            {
                if (elem.Category == null) { return false; }
                if (allowedCategories.Contains((BuiltInCategory)elem.Category.Id.GetValue_Integer()))
                {
                    return true;
                }
                else
                {
                    if (!elem.GetFormType().IsAccessory()) { return true; }
                    else { return false; }
                }

            }
            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }

        }

        /// <summary>
        /// Categories accepted regardless of form type. HashSet collapses the repeated
        /// OST_FabricationDuctwork entry into one.
        /// </summary>
        private static readonly HashSet<BuiltInCategory> allowedCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_DuctAccessory,
            BuiltInCategory.OST_DuctFitting,
            BuiltInCategory.OST_FabricationContainment,
            BuiltInCategory.OST_FabricationDuctwork,
            BuiltInCategory.OST_FabricationHangers,
            BuiltInCategory.OST_FabricationPipework,
            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_PipeFitting,
            BuiltInCategory.OST_CableTray,
            BuiltInCategory.OST_CableTrayFitting,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_ConduitFitting,
            BuiltInCategory.OST_FlexDuctCurves,
            BuiltInCategory.OST_MechanicalEquipment,
            BuiltInCategory.OST_FabricationDuctwork
        };
    }
}
