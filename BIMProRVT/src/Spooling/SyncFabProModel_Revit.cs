/*
 * Revit side of the conflict sync view model. For each checked row that is not NoExist,
 * resolveConflicts renames any assembly already using the FabPro drawing name by appending "(1)"
 * until the name is free. NameSpoolsToRevitItems then breaks the row's elements out through the
 * BreakSpools callback and groups them into a new assembly named after the drawing. After the
 * rows, 3D views that no longer show an assembly are deleted. resolveSelectedConflicts then
 * reapplies FabPro parameters, re-runs the sync and rebuilds the rows. exportToCSV writes the
 * current rows to a CSV file in a folder the user chooses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using Revit_Core.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Spooling
{
    public class SyncFabProModel_Revit : SyncFabProModel<object>
    {
        public UIDocument UiDoc;

        public Func<List<ElementId>, List<ElementId>> BreakSpools;

        public SyncFabProModel_Revit(List<DataConflict> conflicts, UIDocument _uiDoc,
            Func<List<DataConflict>> syncWithRevitItems, Func<List<ElementId>, List<ElementId>> breakSpools, Action assignFabProParametersToElements) : base(conflicts, syncWithRevitItems, assignFabProParametersToElements)
        {
            UiDoc = _uiDoc;
            BreakSpools = breakSpools;
        }

        /// <summary>
        /// The collector is limited to elements visible in the view, and the method returns null
        /// when that view shows no assembly.
        /// </summary>
        public AssemblyInstance GetAssemblyInstanceFromView3D(View3D view3D, Document doc)
        {
            var view3DAssemblies = new FilteredElementCollector(doc, view3D.Id).OfClass(typeof(AssemblyInstance))
                .Cast<AssemblyInstance>().ToList();
            return view3DAssemblies.FirstOrDefault();
        }

        /// <summary>
        /// Deletes every 3D view that shows no assembly, except view templates and views whose
        /// name contains the hanger view name.
        /// </summary>
        public void removeUnusedViews()
        {
            var doc = UiDoc.Document;
            var view3Ds = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>()
                .Where(x => !x.IsTemplate && !x.Name.Contains(BradeLia.Revit.Utilities.ViewUtils.FPHangerViewName)).ToList();

            foreach (var view3D in view3Ds)
            {
                var association = GetAssemblyInstanceFromView3D(view3D, doc);
                if (association == null)
                {
                    // Each view is deleted in its own transaction, which is committed even after a
                    // failed delete, so the loop moves on to the next view.
                    using (var t = new Transaction(doc, "Delete 3DView"))
                    {
                        t.Start();
                        try
                        {
                            doc.Delete(view3D.Id);
                        }
                        catch (Exception e)
                        {
                            System.Windows.Forms.MessageBox.Show(
                                "The 3D View: " + view3D.Name + " needs to be closed before it can be deleted.\n Switch to the Default 3D View before resolving another conflict or manually delete it.",
                                "Close 3D View");
                            Log.Instance.Error(e);
                        }

                        t.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the re-run sync reports no conflicts left; it returns true when
        /// nothing is checked and when conflicts remain.
        /// </summary>
        public override bool resolveSelectedConflicts(object sender, RoutedEventArgs e)
        {
            if (!FabProSyncViews.Any(p => p.IsChecked))
            {
                MessageBox.Show("A conflict must be selected.", "No Conflict Selected");
                return true;
            }

            List<SyncFabProView> conflicts = FabProSyncViews.Where(p => p.IsChecked).ToList();

            // The order matters: assemblies are regrouped first, parameters are assigned to the
            // regrouped elements, and only then is the sync re-run so the new list reflects both
            // steps.
            resolveConflicts(conflicts);
            AssignFabProParametersToElements();

            var updatedConflicts = SyncWithRevitItems();
            if (!updatedConflicts.Any())
            {
                MessageBox.Show("No Conflicts Remain", "Success");
                return false;
            }
            CreateConflictViews(updatedConflicts);
            return true;
        }

        private AssemblyInstance NameSpoolsToRevitItems(SyncFabProView view)
        {
            List<Element> spoolElements = new List<Element>();
            foreach (string id in view.UniqueIds)
            {
                Element element = UiDoc.Document.GetElement(id);
                // Missing elements are reported and left out, so the new assembly is built only
                // from the IDs that still resolve.
                if (element == null)
                {
                    MessageBox.Show("Element for " + view?.FabProDrawing + " does not exist",
                        "In Confliction Resolution");
                    continue;
                }
                spoolElements.Add(element);
            }

            // Runs before the new assembly is created from the same IDs; the list it returns is
            // not used.
            BreakSpools(spoolElements.Select(x => x.Id).ToList());

            AssemblyInstance assembly = null;
            using (Transaction t = new Transaction(UiDoc.Document, "Reassemble_Resolve"))
            {
                try
                {
                    // One Transaction object is used twice: first to create the assembly and then,
                    // after that commit, to rename it. If the rename fails, only the rename is
                    // rolled back, and the already created assembly is still returned.
                    t.Start("Creating Assembly Instance");

                    var namingCategory = SpoolCreator.GetSpoolNamingCategory(spoolElements);

                    assembly = AssemblyInstance.Create(UiDoc.Document,
                    spoolElements.Select(x => x.Id).ToList(), namingCategory);

                    t.Commit();

                    t.Start("Modify Assembly Instance");
                    // The name is free here because resolveConflicts has already renamed any
                    // assembly that held it.
                    assembly.AssemblyTypeName = view.FabProDrawing;
                    AssemblyExtensions.SetAssemblyFabPartSpoolNames(assembly, view.FabProDrawing);
                    t.Commit();
                }
                catch (Exception e)
                {
                    t.RollBack();
                    Log.Instance.Error(e);
                    MessageBox.Show("\nError: " + e.Message, "Error in Conflict Resolution");
                }
            }
            return assembly;
        }

        public override void exportToCSV(object sender, RoutedEventArgs e)
        {
            string folderPath = "";
            // The fixed file name means each export replaces the previous file in that folder,
            // because File.Create truncates an existing file.
            string fileName = "ExportedConflicts.csv";

            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK &&
                    !string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
                {
                    folderPath = folderBrowserDialog.SelectedPath;
                }
            }
            // A cancelled dialog or an empty selection ends the export without writing anything.
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }

            var filePath = Path.Combine(folderPath, fileName);
            try
            {
                using (FileStream outputStream = File.Create(filePath))
                {
                    using (StreamWriter writer = new StreamWriter(outputStream))
                    {
                        string columnHeader1 = "Conflict Type";
                        string columnHeader2 = "FabPro Drawing";
                        string columnHeader3 = "BimPro Drawing(s)";

                        writer.WriteLine($"{columnHeader1},{columnHeader2},{columnHeader3}");

                        foreach (var fabProSyncView in FabProSyncViews)
                        {
                            string columnValue1 = fabProSyncView.ConflictTypeDescription;
                            // Newlines are replaced with spaces so each row, including the
                            // multi-line Revit drawing list, stays on one CSV line.
                            string columnValue2 = fabProSyncView.FabProDrawing.Replace("\n", " ");
                            string columnValue3 = fabProSyncView.RevitDrawingsConcat.Replace("\n", " ");

                            string line = $"{columnValue1},{columnValue2},{columnValue3}";

                            writer.WriteLine(line);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("An error occurred when writing to CSV.\n" + exception.Message, "Error");
                Log.Instance.Error(exception);
                return;
            }
            // Opens the folder only after a successful write, because the catch block returns
            // first.
            System.Diagnostics.Process.Start(folderPath);
        }

        private void resolveConflicts(List<SyncFabProView> views)
        {
            foreach (var view in views)
            {
                // NoExist rows only get a message; they are never regrouped.
                if (view.ConflictType == ConflictType.NoExist)
                {
                    MessageBox.Show("Elements do not exist. Please check the following drawings:\n" + view.FabProDrawing, "Issue");
                    continue;
                }
                else
                {
                    try
                    {
                        // The assembly list is fetched again for each row, so names changed by
                        // earlier rows are seen.
                        var assemblies = new FilteredElementCollector(UiDoc.Document)
                        .OfClass(typeof(AssemblyInstance))
                        .Cast<AssemblyInstance>().ToList();

                        var oldMatchingName = assemblies.Where(x => x.AssemblyTypeName == view.FabProDrawing)
                            .FirstOrDefault();
                        if (oldMatchingName != null)
                        {
                            // The suffix grows until unused: if "SP-1" and "SP-1(1)" both exist,
                            // the old assembly becomes "SP-1(1)(1)".
                            var replacementName = oldMatchingName.AssemblyTypeName + "(1)";
                            while (assemblies.Where(x => x.AssemblyTypeName == replacementName).Any())
                            {
                                replacementName = replacementName + "(1)";
                            }

                            using (Transaction t = new Transaction(UiDoc.Document, "NameConflict_Resolve"))
                            {
                                t.Start();
                                oldMatchingName.AssemblyTypeName = replacementName;
                                AssemblyExtensions.SetAssemblyFabPartSpoolNames(oldMatchingName, replacementName);
                                t.Commit();
                            }
                        }

                        NameSpoolsToRevitItems(view);
                    }
                    catch (Exception exception)
                    {
                        Log.Instance.Error(exception);
                        // Any exception ends the whole method, so later rows and the unused-view
                        // cleanup are skipped.
                        return;
                    }
                }
            }
            // Runs once after all rows, deleting 3D views left without an assembly by the
            // regrouping.
            removeUnusedViews();
        }
    }
}
