/*
 * Merges spool assemblies, either through a dialog or by interactive picking. validate checks that
 * the assemblies category carries six shared parameters and opens model maintenance if any is
 * missing, without blocking the command. RunMethod filters the current selection down to
 * AssemblyInstance elements. Two or more go to RunMergeSpoolsDlg through a
 * SpoolMergerDataModel_Revit, while fewer start picking: the user picks a primary spool and then
 * the secondary spools, and SpoolManager merges them inside a transaction group. Picking
 * highlights through a ViewController that is cached statically for each document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Windows;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.Spools.UI;
using Microsoft.Win32;
using BradeLia.Common;
using BradeLia.Common.Interfaces;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using Revit_Core.ModelMaintenance;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BIMPro.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class RunMergeSpools : IBIMProCommand
    {
        internal static string ToolTipDes = "The Merge Spools command allows you to combine two or more spools into one within BRADELIA BIM.\nSelect a primary spool to retain and then select one or more secondary spools to merge into the primary spool.";
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => true;
        internal override bool RequirePackage => false;
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Merge\n Spools",
            ButtonID = Name,
            GroupName = "Spools",
            Order = 3.1d,
            SmallIcon = EmbeddedResource.MergeSpools_16.IntPtr,
            LargeIcon = EmbeddedResource.MergeSpools_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.MergeSpools_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.MergeSpools_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        /// <summary>
        /// These six property names are checked against the assemblies category in validate; adding
        /// a name here makes maintenance open for any model that lacks it.
        /// </summary>
        private readonly string[] RequiredSharedParameters = new string[]{
            BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_weight.PropertyName,
            BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_created_by.PropertyName,
            BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_created_on.PropertyName,
            BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_status.PropertyName,
            BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_service_name.PropertyName,
            BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_spool_map_name.PropertyName
        };

        private protected override bool validate()
        {
            if (!base.validate())
                return false;

            var categoryId = new ElementId(BuiltInCategory.OST_Assemblies);
            // The whole list is checked in a single call against the built-in assemblies category.
            if (!ObroLix.HELPERS.Parameters.ParameterHelpers.HasSharedParameter(Doc, categoryId, RequiredSharedParameters))
            {
                ModelMaintenanceManager.OpenModelMaintenance(Doc);
            }

            // Missing parameters open maintenance but do not stop the merge, because validate
            // returns true either way.
            return true;
        }

        private protected override Result RunMethod()
        {            
            var result = Result.Succeeded;

            // Only assembly instances pass the OfType filter. For example, with 3 spools and 2
            // pipes selected the list holds 3 entries and the dialog path runs; with 1 spool
            // selected the count is 1 and interactive picking runs.
            var selectedAssemblies = BradeLia.Revit.Utilities.ElementSelections.GetElements(Doc, UIApp.ActiveUIDocument.Selection.GetElementIds(), false).OfType<AssemblyInstance>().ToList();
            var selection = UIApp.ActiveUIDocument.Selection;
            // The panel is disabled here. The interactive branch turns it back on when picking
            // ends; the dialog branch only when the data model has left selection mode.
            ComponentManager.Ribbon.IsPanelEnabled = false;

            if (selectedAssemblies.Count < 2)
            {
                if (!ToggleSelectiveMerge(selection))
                {
                    result = Result.Cancelled;
                }
                // Picking blocks until the user finishes, so the panel can be turned back on as
                // soon as ToggleSelectiveMerge returns.
                ComponentManager.Ribbon.IsPanelEnabled = true;
            }
            else
            {
                Spooling_Revit.SpoolMergerDataModel_Revit dataModel = new Spooling_Revit.SpoolMergerDataModel_Revit(UIApp.ActiveUIDocument, selectedAssemblies);
                var dlg = new RunMergeSpoolsDlg(dataModel);

                var dlgResult = dlg.ShowDialog();
                // A null result, meaning the window was closed without a choice, is treated the
                // same as false and gives Cancelled.
                if (!(dlgResult.HasValue && dlgResult.Value))
                {
                    result = Result.Cancelled;
                }

                if (!dataModel.SelectionModeActive)
                {
                    ComponentManager.Ribbon.IsPanelEnabled = true;
                }
            }

            return result;
        }

        private bool ToggleSelectiveMerge(Selection selection)
        {
            var elementIds = new List<ElementId>();

            // The picks and the merge run in a lambda passed to
            // TransactionUtils.WrapInTransactionGroup under the name "Merge spools". An early
            // return only leaves the lambda.
            TransactionUtils.WrapInTransactionGroup(Doc, () =>
            {
                var filter = new AssemblyInstanceElementFilter();

                string primarySpoolMessage = "Select the Primary Spool you want to keep";
                string secondarySpoolMessage = "Select the Spools to merge into the Primary Spool";

                // CustomOptionBar shows the prompt while the pick runs, and a null reference from
                // it ends the lambda before any highlighting or merging.
                var primaryRef = CustomOptionBar.Show(() => selection.PickObject_Safe(ObjectType.Element, filter, primarySpoolMessage),
                    "Merge Spools",
                    primarySpoolMessage);

                if (primaryRef == null)
                    return;

                // The primary spool is highlighted on its own first, so it stays marked while the
                // user picks the secondary spools.
                ViewController.HighlightOnlyPrimaryElement(primaryRef.ElementId);
                elementIds.Add(primaryRef.ElementId);

                // mainSpool is the spool that is kept, and the secondary ids collected below are
                // merged into it.
                var mainSpool = Doc.GetElement(primaryRef.ElementId) as AssemblyInstance;

                var secondarySpoolRefs = selection.PickObjects_Safe(ObjectType.Element, filter, secondarySpoolMessage);
                if (secondarySpoolRefs == null) return;

               var spoolIds = secondarySpoolRefs.Select(x => x.ElementId).ToList();

                // The highlight is redrawn with the secondary ids, marking the primary against the
                // chosen spools before the merge runs.
                ViewController.HighlightPrimaryElement(primaryRef.ElementId, spoolIds);

                elementIds.AddRange(spoolIds);

                // SpoolManager is given the cached ViewController, so it works through the same
                // controller that highlighted the picks.
                var spoolManager = new ObroLix.Spools.SpoolManager(ViewController);
                spoolManager.MergeSpools(UIApp.ActiveUIDocument, mainSpool, spoolIds);

                return;
            }, "Merge spools");

            return true;
        }

        /// <summary>
        /// The view controller is static; it is created from the command's ActiveUIDoc and reused
        /// while that document stays active.
        /// </summary>
        private static BradeLia.Revit.Controllers.ViewController viewController;
        /// <summary>
        /// This records the document the cached controller was built for, so the getter can tell
        /// when that document has been closed or is no longer the active one.
        /// </summary>
        private static Document viewControllerDoc;
        private BradeLia.Revit.Controllers.ViewController ViewController
        {
            get
            {
                // The controller is rebuilt when nothing is cached, when the cached document is no
                // longer valid, or when a different document is active; otherwise the same
                // instance is returned across runs.
                if (viewController == null || viewControllerDoc == null || !viewControllerDoc.IsValidObject || !viewControllerDoc.Equals(ActiveUIDoc.Document))
                {
                    viewControllerDoc = ActiveUIDoc.Document;
                    viewController = new BradeLia.Revit.Controllers.ViewController(
                        ActiveUIDoc,
                        (IColorSetting)null,
                        (IColorSetting)null,
                        (IColorSetting)null);
                }

                return viewController;
            }
        }
    }

}
