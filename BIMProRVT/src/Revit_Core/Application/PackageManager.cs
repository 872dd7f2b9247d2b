/*
 * Runs package assignment as a Revit command result: GetResult calls runPackages, which opens a
 * package dialog seeded with the document's assigned job and package, then acts on the choices
 * read back from it. Inside one Transaction and one ProgressForm, it writes the package's values
 * into the stored settings, may set the project address, and may update package parameters on each
 * element and on the valid members of assemblies. The progress form is shared with updateElements,
 * which checks it for a cancel before each element. CreatePackage is a separate static path that
 * creates a package on the server through an edit dialog.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Application;
using ObroLix.ProjectManagement.UI;
using PriraFen.Controllers_2_5;
using Revit_Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using UIDoc = Autodesk.Revit.UI.UIDocument;
using Settings = ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Settings;
using BradeLia.Revit.Utilities;
using ObroLix.HELPERS.Extensions;
using BradeLia.Logging;
using ObroLix.BRADELIA.WPF;

namespace Revit_Core.Application
{
    /// <summary>
    /// Assigns a chosen package to the document's stored settings and, optionally, to the project
    /// address and element parameters, all in one transaction.
    /// </summary>
    internal class PackageManager : IGetsRevitResult
    {
        private UIDoc UIDoc { get; }
        private IEnumerable<Element> Elements { get; }

        /// <summary>
        /// The result comes entirely from runPackages, so UIDoc and Elements must already be set by
        /// the constructor.
        /// </summary>
        public Result GetResult() => runPackages();

        public PackageManager(UIDoc uiDoc, IEnumerable<Element> elements)
        {
            UIDoc = uiDoc;
            Elements = elements;
        }

        internal Result runPackages()
        {
            // Run Packages
            var assignedJob = UIDoc.Document.GetAssignedJob();
            // When no job is assigned, assignedJob is null and the package lookup receives a null
            // id.
            var PackageDialog = new RunPackagesDlg( assignedJob, UIDoc.Document.GetAssignedPackage(assignedJob?.Id) );
            PackageDialog.ShowDialog();
            // A closed or cancelled dialog gives a null or false result, and nothing is changed.
            if (!(PackageDialog.DialogResult ?? false)) return Result.Cancelled;

            // These values are read only after the dialog closes, and they decide which of the
            // three steps below run.
            var overrideProjInfo = PackageDialog.OverrideProjectInfo;
            var updateElements = PackageDialog.View.UpdateElements;
            var package = PackageDialog.SelectedPackage;
            var job = PackageDialog.Job;
            var doc = UIDoc.Document;
            // The progress total is Elements.Count(), one step per top-level element; assembly
            // members add no steps.
            using (var t = new Transaction(UIDoc.Document, "Packages"))
            using (var progressForm = new ProgressForm("Assign Package", $"Assigning Packages to Elements:{Environment.NewLine}", Elements.Count(), true, true, true))
            {
                t.Start();
                try
                {
                    AssignPackageToModel(package, doc);
                    if (overrideProjInfo) OverrideProjectInfo(package, doc);
                    if (updateElements) PackageManager.updateElements(Elements, package, progressForm);
                    // A cancel during the element update rolls back everything, including the
                    // model-level package settings.
                    if (progressForm.IsCancelled)
                    {
                        t.RollBack();
                        return Result.Cancelled;
                    }
                    t.Commit();
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    // On error the changes are rolled back and logged, yet the method still
                    // returns Succeeded.
                    t.RollBack();
                    Log.Instance.Error(e);
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// All five setting keys are written in one SetValues batch, each taken straight from the
        /// package.
        /// </summary>
        private static void AssignPackageToModel(Package _package, Document _doc) =>
            BimProExtensibleStorageManager.Instance.SetValues(new Dictionary<Settings, object>
            {
                { Settings.PackageName, _package.PackageName },
                { Settings.PackageID, _package.Id },
                { Settings.DeliveryInstructions, _package.Description },
                { Settings.Location, _package.JobSiteAddress },
                { Settings.DueDate, _package.DueDate },
            });
        /// <summary>
        /// Returns null if the dialog is cancelled, or if posting fails, after an error is shown.
        /// </summary>
        public static Package CreatePackage(int jobId)
        {
            var dlg = new RunPackagesEditPackageDlg(jobId);
            dlg.ShowDialog();
            if (!(dlg.DialogResult ?? false)) return null;

            // PostOne sends the package built in the dialog; a null reply means the server did not
            // create it.
            var package = Package.PostOne(dlg.Package);
            if (package == null)
            {
                TaskDialog.Show("Package Not Created", "The package could not be created. Try again");
                return null;
            }
            // Only the server-assigned id is copied back; the dialog's own package object is what
            // gets returned.
            dlg.Package.Id = package.Id;
            return dlg.Package;
        }
        private static void OverrideProjectInfo(Package _package, Document _doc) =>
        _doc.ProjectInformation.Address = _package.JobSiteAddress;

        private static void updateElements(IEnumerable<Element> elements, Package package, ProgressForm progressForm)
        {
            foreach (var element in elements)
            {
                // Checking before each element lets a cancel stop the loop at once, leaving the
                // remaining elements untouched.
                if (progressForm.IsCancelled)
                    return;
                package.UpdatePackageParameters(element);

                // if assembly
                if (element is AssemblyInstance assembly)
                {
                    // An assembly's members get the same parameter update as the assembly itself.
                    var subcomponents = ElementSelections.GetMembers(assembly, assembly.Document, false);
                    foreach (var item in subcomponents)
                    {
                        // Members that are no longer valid objects are skipped instead of being
                        // updated.
                        if (item.IsValidObject)
                            package.UpdatePackageParameters(item);
                    }
                }
                // One increment per top-level element keeps the form in step with its total, e.g.
                // 3 assemblies with 10 members each give 3 steps.
                progressForm.Increment();

            }
        }
    }
}
