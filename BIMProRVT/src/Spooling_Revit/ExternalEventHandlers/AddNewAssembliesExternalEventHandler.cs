/*
 * Three Revit external event handlers drive the spool merge flow. Two share the merger data model:
 * one adds the currently selected assemblies to that model under break-spool warning suppression
 * and then opens the merge dialog again, and the other only reopens the dialog. The third holds a
 * primary assembly, checks the current selection, removes the primary from the selected assemblies
 * and passes the rest to the static merge routine.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.Spools;
using ObroLix.Spools.UI;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.Application;
using BradeLia.Revit.Utilities;
using Revit_Core.Controllers;
using Spooling_Revit.ExternalEventHandlers.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spooling_Revit.ExternalEventHandlers
{
    public class AddNewAssembliesExternalEventHandler : MergerExternalEventHandler
    {
        public AddNewAssembliesExternalEventHandler(SpoolMergerDataModel_Revit dataModel) : base(dataModel)
        {
        }

        public override void Execute(UIApplication app)
        {
            var uiDoc = app.ActiveUIDocument;
            var selectedIds = uiDoc.Selection.GetElementIds();
            // Only AssemblyInstance elements are kept; if none of the selected elements is an
            // assembly, an empty list is still passed to the data model and the dialog still
            // opens.
            var assemblies = ElementSelections.GetElements(uiDoc.Document, selectedIds, false).OfType<AssemblyInstance>().ToList();

            // The suppression scope ends before the dialog is shown, so it covers only the update
            // of the data model.
            using (var Suppress = BradeLia.Revit.Application.WarningSuppressions.SuppressBreakSpoolWarning(app))
            {
                dataModel.MergeToAssemblies(assemblies);
            }

            // The dialog receives the same data model instance that was just updated.
            new RunMergeSpoolsDlg(dataModel).ShowDialog();
        }

        public override string GetName() => "AddNewAssembliesExternalEventHandler";
    }

    public class ReopenMergeSpoolsEventHandler : MergerExternalEventHandler
    {
        public ReopenMergeSpoolsEventHandler(SpoolMergerDataModel_Revit dataModel) : base(dataModel)
        {
        }

        public override void Execute(UIApplication app)
        {
            // Reopens the dialog on the existing model without reading the current selection.
            new RunMergeSpoolsDlg(dataModel).ShowDialog();
        }

        public override string GetName() => "ReopenMergeSpoolsEventHandler";
    }

    internal class SelectiveMergeEventHandler : IExternalEventHandler
    {
        public AssemblyInstance PrimarySpool { get; }
        /// <summary>
        /// EventHandler constructor.
        /// </summary>
        public SelectiveMergeEventHandler(AssemblyInstance primarySpool)
        {
            this.PrimarySpool = primarySpool;
        }
        /// <summary>
        /// An external event handler for the merge spool process.
        /// </summary>
        /// <param name="app">-UIApplication, passed along from the event framework.</param>
        public void Execute(UIApplication app)
        {
            var selection = app.ActiveUIDocument.Selection;
            var document = app.ActiveUIDocument.Document;
            var selectedElementIds = selection.GetElementIds();
            // A null or empty selection stops the merge before any element lookup.
            if (selectedElementIds == null || !selectedElementIds.Any())
            {
                TaskDialog.Show("Merge Spools", "At least one secondary spool must be selected to merge");
                return;
            }
            var secondaryAssemblies = ElementSelections.GetElements(document, selectedElementIds, false).OfType<AssemblyInstance>().ToList();
            // The selection may hold only non-assembly elements, which the OfType filter drops, so
            // this second check is needed.
            if (secondaryAssemblies == null || !secondaryAssemblies.Any())
            {
                TaskDialog.Show("Merge Spools", "You must select at least one AssemblyInstance");
                return;
            }

            // The count is taken before the primary is removed, so selecting the primary plus two
            // other spools reports 3 but merges only 2.
            TaskDialog.Show("Merge Spools", $"{secondaryAssemblies.Count} spools were selected, which will be merged to the primary spool");
            // Matching by Id keeps the primary from being merged into itself.
            secondaryAssemblies.RemoveAll(a => a.Id.Equals(this.PrimarySpool.Id));
            SpoolMerger_Revit.MergeSpools(app.ActiveUIDocument, this.PrimarySpool, secondaryAssemblies);
        }
        public string GetName()
        {
            return "TestEventHandler";
        }
    }
}
