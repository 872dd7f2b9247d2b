/*
 * Shows read-only details of a job and a package, and can wipe and re-create the add-in's
 * extensible storage in the Revit document. The constructor fills labels from whichever of the job
 * and package is non-null. The reset first removes the DataStorage elements and schemas whose
 * documentation matches the marker text, then reinitializes storage through the shared manager.
 * Enter, Escape and OK only close the window, without setting a dialog result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ObroLix.HELPERS.Application;
using BradeLia.Logging;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunJobDetailsDlg.xaml
    /// </summary>
    public partial class RunJobDetailsDlg
    {
        private readonly Document _doc;

        /// <summary>
        /// Either argument may be null; the labels for a null argument keep their XAML content.
        /// </summary>
        internal RunJobDetailsDlg(Job job, Package package, Document doc)
        {
            _doc = doc;
            InitializeComponent();

            if (job != null)
            {
                var jobName = job.JobName;
                var jobNumber = job.JobNumber;
                
                lblJobTitle.Content = jobName;
                lblJobNumber.Content = jobNumber;

                // Shows how many packages were fetched for this job's id, not their names.
                var packages = Package.GetMany(job.Id.Value);
                lblJobPackage.Content = packages.Count;
            }

            if (package != null)
            {
                var packageName = package?.PackageName ?? string.Empty;
                
                lblPackName.Content = packageName;
                lblPackDesc.Content = package.Description;
                lblPackID.Content = package.Id;
                lblPackHrs.Content = package.BudgetHours;
                
                var workFlowId = package.WorkFlowId;
                var workFlows = Workflow.GetMany();
                // Resolves the workflow id against the full workflow list; with no match the
                // label's content becomes null.
                lblPackFlow.Content = workFlows.FirstOrDefault(p => p.Id == workFlowId)?.Name;

                // Without a due date the label keeps its default content.
                if (package.DueDate != null)
                    lblPackDue.Content = package.DueDate;

                // Address, city, state and zip each go on their own line.
                tbPackLoc.Text = package.JobSiteAddress + Environment.NewLine +
                                 package.JobSiteCity + Environment.NewLine +
                                 package.JobSiteState + Environment.NewLine +
                                 package.JobSiteZip;
            }
        }

        internal void ResetJobAndPackage()
        {
            using (var t = new Transaction(_doc, "Reset BIMPro Schema"))
            {
                t.Start();
                try
                {
                    var schemas = Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas();
                    // Schemas are matched by their documentation text, and more than one may
                    // match; each match is handled in turn.
                    var bimProSchema = schemas.Where(p => p.Documentation == "BIMPro Schema - DO NOT DELETE");
                    foreach (var schema in bimProSchema)
                    {
                        if (schema == null || !schema.IsValidObject)
                            continue;

                        // Runs once for each matching schema, before that schema's DataStorage
                        // elements are removed.
                        BimProExtensibleStorageManager.Instance.RemoveExtensibleStorageData(_doc);

                        var dataStorageElements = new FilteredElementCollector(_doc).OfClass(typeof(DataStorage)).Cast<DataStorage>().ToList();
                        var dsToDelete = new List<ElementId>();

                        // Only DataStorage elements that carry a valid entity of this schema are
                        // deleted; all others stay.
                        foreach (var dataStorageElement in dataStorageElements)
                        {
                            var entity = dataStorageElement.GetEntity(schema);
                            if (entity == null || !entity.IsValid())
                                continue;

                            dsToDelete.Add(dataStorageElement.Id);
                        }

                        _doc.Delete(dsToDelete);
                        // Erasing the schema after the deletions also removes any of its entities
                        // still stored on other elements.
                        _doc.EraseSchemaAndAllEntities(schema);
                    }
                    // Commit happens only if every schema was processed; any exception rolls back
                    // all of them and is logged.
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                }
            }

            // A separate transaction, so a failure here leaves the erasure above committed, and
            // reinitialization sees the schemas already gone.
            using (var t = new Transaction(_doc, "Reset BIMPro Schema"))
            {
                t.Start();
                try
                {
                    var schemas = Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas();
                    var bimProSchema = schemas.FirstOrDefault(p => p.Documentation == "BIMPro Schema - DO NOT DELETE");
                    BimProExtensibleStorageManager.Instance.Initialize(_doc, out var schemaCreated, out var schemaMessage);
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                }
            }
        }

        #region [ Event Handlers ]

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.Escape:
                    Close();
                    break;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnClearSchema_Click(object sender, RoutedEventArgs e)
        {
            // The reset runs before the window closes; its errors are logged, not shown to the
            // user.
            ResetJobAndPackage();
            Close();
        }

        #endregion
    }
}
