/*
 * Revit-side controllers for two dialogs: one keeps the custom column mapping in the document's
 * extensible storage, the other links the model and its elements to a job and package. The column
 * mapper saves by writing a settings file to the temp folder and storing that file's text. It
 * loads by writing the stored text back and rebuilding eight mapping rows per context. The project
 * manager reads the assigned job and package, lets the user pick or create them, stores the choice
 * and stamps it onto element parameters, each model change in its own transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Application;
using ObroLix.ProjectManagement.UI;
using ObroLix.BRADELIA.WPF;
using BradeLia.Logging;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Utilities;
using PriraFen.Controllers_2_5;
using EvteRex.DataModels.ColumnMapper;
using EvteRex.DataModels.Project;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using BradeLia.XMLSettings;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS;

namespace Revit_Core.Controllers
{
    /// <summary>
    /// Column mapper storage for the single Revit document passed in at construction, which is also
    /// the document the save transaction runs on.
    /// </summary>
    public class CustomColumnMapperController_Revit : IColumnMapperController
    {
        #region Propertie(s).
        private Document Doc { get; set; }
        #endregion

        #region Constructor(s).
        public CustomColumnMapperController_Revit(Document doc)
        {
            this.Doc = doc;
        }
        #endregion

        #region Public Method(s).
        /// <summary>
        /// The settings object gathers the Item and Drawing selections in row order. SerializeToXML
        /// writes them to a file under the temp folder, and the whole text of that file is what
        /// gets stored under the CustomColumnMapperSettings key. The store happens inside a
        /// transaction because writing extensible storage modifies the document.
        /// </summary>
        public void SaveToExtensibleStorage(ColumnMapperViewModel viewModel)
        {
            try
            {
                using (Transaction trans = new Transaction(this.Doc, "Saving Column Mapper Selection Data"))
                {
                    try
                    {
                        trans.Start();
                        Dictionary<BimProExtensibleStorageManager.Settings, object> keyValuePairs = new Dictionary<BimProExtensibleStorageManager.Settings, object>();

                        var Settings = new BradeLia.XMLSettings.SettingsXML<ColumnMapperSettings>
                        (System.IO.Path.GetTempPath(), null, null, true)

                        {
                            XMLSettings =
                            {
                                SelectedBIMParameters_Items = viewModel.ColumnMappings_Item.Select(x => x.SelectedBIMParameter).ToList(),
                                SelectedFabColumns_Items = viewModel.ColumnMappings_Item.Select(x => x.SelectedFabColumn).ToList(),
                                SelectedBIMParameters_Drawings = viewModel.ColumnMappings_Drawing.Select(x => x.SelectedBIMParameter).ToList(),
                                SelectedFabColumns_Drawings = viewModel.ColumnMappings_Drawing.Select(x => x.SelectedFabColumn).ToList(),
                            }
                        };

                        Settings.SerializeToXML();
                        string settingsJson = File.ReadAllText(Settings.FilePath_Generic);

                        keyValuePairs.Add(BimProExtensibleStorageManager.Settings.CustomColumnMapperSettings, settingsJson);

                        BimProExtensibleStorageManager.Instance.SetValues(keyValuePairs);
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Failures inside the transaction are rolled back and logged only; the
                        // error dialog below is reached only by exceptions thrown outside this
                        // inner block.
                        trans.RollBack();
                        Log.Instance.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = "Error in saving Column Mapper Settings";
                Log.Instance.Error(ex, message);
                TaskDialog.Show("Error", message);
            }
        }

        /// <summary>
        /// Always appends eight rows, numbered 1 to 8, to the collection chosen by context. Row n
        /// takes the (n-1)th saved column and parameter and keeps each only if it still matches one
        /// of the currently available ones; otherwise that side of the row is left null. For
        /// example, with three saved fabrication columns, rows 4 to 8 get no column, and a saved
        /// column that no longer exists leaves its row unmapped.
        /// </summary>
        private void AddColumnMapping(ColumnMapperViewModel viewModel, CustomColumnContext context, SettingsXML<ColumnMapperSettings> settings)
        {            
            ObservableCollection<CustomColumnMapRule_ViewModel> columnMappings = null;
            List<FabColumnParameter> selectedFabColumns = null;
            IEnumerable<FabColumnParameter> fabColumns = null;
            List<BIMColumnParameter> selectedBIMParameters = null;
            IEnumerable<BIMColumnParameter> bimParameters = null;

            switch (context)
            {
                case CustomColumnContext.Item:
                    columnMappings = viewModel.ColumnMappings_Item;
                    selectedFabColumns = settings.XMLSettings.SelectedFabColumns_Items;
                    selectedBIMParameters = settings.XMLSettings.SelectedBIMParameters_Items;
                    fabColumns = viewModel.FormData.FabColumns_Items.Values;
                    bimParameters = viewModel.FormData.BIMParameters_Items.Values;
                    break;
                case CustomColumnContext.Drawing:
                    columnMappings = viewModel.ColumnMappings_Drawing;
                    selectedFabColumns = settings.XMLSettings.SelectedFabColumns_Drawings;
                    selectedBIMParameters = settings.XMLSettings.SelectedBIMParameters_Drawings;
                    fabColumns = viewModel.FormData.FabColumns_Drawings.Values;
                    bimParameters = viewModel.FormData.BIMParameters_Drawings.Values;
                    break;
            }

            for (int currentIndex = 1; currentIndex <= 8; currentIndex++)
            {
                //Get the current Fabrication Column Parameter......
                var fabColumn = selectedFabColumns?.ElementAtOrDefault(currentIndex - 1);
                // The null check sits inside the lambda, so a missing saved entry makes Any return
                // false and the column becomes null.
                bool isFabColumnValid = fabColumns.Any(column => fabColumn != null && fabColumn.IsEqual(column));
                fabColumn = isFabColumnValid ? fabColumn : null;

                //Get the current BIM column Parameter......
                var bimParameter = selectedBIMParameters?.ElementAtOrDefault(currentIndex - 1);
                bool isBIMParameterValid = bimParameters.Any(param => bimParameter != null && bimParameter.Equals(param));
                bimParameter = isBIMParameterValid ? bimParameter : null;

                var rule = new CustomColumnMapRule
                {
                    Context = context,
                    Index = currentIndex,
                    BIMParameter = bimParameter,
                    FabColumn = fabColumn
                };

                // Rows are appended, so the collection must start empty; LoadFromExtensibleStorage
                // replaces both collections before calling this.
                columnMappings.Add(new CustomColumnMapRule_ViewModel(rule, viewModel.FormData));
            }
        }
        
        /// <summary>
        /// Reverses the save: the stored text is copied back to ColumnMapperSettings.xml in the
        /// temp folder before a settings object is built on that folder. Both collections are then
        /// replaced and refilled, Item first and Drawing second. When nothing is stored the file is
        /// not touched. Errors are logged only, with no dialog, so the view model may be left
        /// partly filled.
        /// </summary>
        public void LoadFromExtensibleStorage(ColumnMapperViewModel viewModel)
        {
            try
            {
                string json = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.CustomColumnMapperSettings);

                if (!string.IsNullOrEmpty(json))
                {
                    System.IO.File.WriteAllText(Path.Combine(Path.GetTempPath(), "ColumnMapperSettings.xml"), json);
                }

                var Settings = new BradeLia.XMLSettings.SettingsXML<ColumnMapperSettings>
                (System.IO.Path.GetTempPath(), null, null, true);

                viewModel.ColumnMappings_Item = new ObservableCollection<CustomColumnMapRule_ViewModel>();
                viewModel.ColumnMappings_Drawing = new ObservableCollection<CustomColumnMapRule_ViewModel>();

                AddColumnMapping(viewModel, CustomColumnContext.Item, Settings);
                AddColumnMapping(viewModel, CustomColumnContext.Drawing, Settings);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, $"Error in reading Column Mapper Settings");
            }
        }
        #endregion
    }

    #region (CLASS) ProjectManager_Controller_Revit .
    /// <summary>
    /// Holds the job and package choices for one document and the elements they are applied to.
    /// SelectedJob and SelectedPackage are shared by all methods and must both be set before
    /// UpdateElements runs.
    /// </summary>
    public class ProjectManager_Controller_Revit : IProjectManager_Controller
    {
        public Job SelectedJob { get; set; }

        public Package SelectedPackage { get; set; }

        public Document Document { get; set; }

        public List<Element> Elements { get; set; }

        /// <summary>
        /// The package is looked up only when the document already has a job assigned, so otherwise
        /// SelectedPackage stays null. Elements are captured once here, from the selection or the
        /// active view, and are the set UpdateElements later changes.
        /// </summary>
        public ProjectManager_Controller_Revit(UIDocument uidocument)
        {
            this.Document = uidocument.Document;
            this.SelectedJob = Document.GetAssignedJob();

            if (this.SelectedJob != null)
            {
                this.SelectedPackage = Document.GetAssignedPackage(SelectedJob.Id);
            }

            this.Elements = uidocument.GetSelectedOrActiveViewElements(false, false);
        }

        /// <summary>
        /// Get iworkspace workflows.
        /// </summary>
        public List<Workflow> GetWorkflows()
        {
            return Workflow.GetMany().OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Get iWorkspace jobs.
        /// </summary>
        public List<Job> GetJobs()
        {
            return Job.GetMany().OrderBy(x => x.JobName).ToList();
        }

        /// <summary>
        /// Get iWorkpace packages......
        /// </summary>
        public List<ValueTuple<int?, Package>> GetPackages(int? jobId)
        {
            // jobId must have a value. Each package is paired with its own JobId and the result is
            // ordered by package name, or is a new empty list when there are none.
            var _packages = new List<ValueTuple<int?, Package>>();            
            Package.GetMany(jobId.Value).ForEach(x => { _packages.Add(new ValueTuple<int?, Package>(x.JobId, x)); });

            return _packages?.Any() ?? false ? _packages.OrderBy(x => x.Item2.PackageName).ToList() : new List<ValueTuple<int?, Package>>();            
        }

        /// <summary>
        /// Returns null when the dialog is cancelled, or when the post returns null, after an
        /// error is shown.
        /// </summary>
        public Job AddJob()
        {
            var addJobDlg = new RunJobsAddJobDlg();
            addJobDlg.ShowDialog();

            // A dialog closed without confirming gives a null or false result, and both count as
            // cancel.
            if (addJobDlg.DialogResult.GetValueOrDefault() == false)
                return null;

           var job = Job.PostOne(addJobDlg.Job);
            if (job == null)
            {
                TaskDialog.Show("Job Not Created", "The job could not be created. Try again");
                return null;
            }
            // The id assigned by the post is copied onto the dialog's job, and that object, not
            // the one returned by PostOne, becomes SelectedJob.
            addJobDlg.Job.Id = job.Id;
            this.SelectedJob = addJobDlg.Job;
            return this.SelectedJob;
        }

        public Package AddPackage(Job job)
        {
            // SelectedJob is replaced before the dialog opens, so it changes even when the user
            // cancels. job.Id must have a value.
            this.SelectedJob = job;

            var addPackageDlg = new RunPackagesEditPackageDlg(this.SelectedJob.Id.Value);
            addPackageDlg.ShowDialog();

            if (addPackageDlg.DialogResult.GetValueOrDefault() == false)
                return null;

           var package = Package.PostOne(addPackageDlg.Package);
            if (package == null)
            {
                TaskDialog.Show("Package Not Created", "The package could not be created. Try again");
                return null;
            }
            addPackageDlg.Package.Id = package.Id;
            this.SelectedPackage = addPackageDlg.Package;
            return this.SelectedPackage;
        }

        public void AssignJobToModel(Job selectedJob, bool UpdateProjectInfo)
        {
            // SelectedJob is set before the transaction starts, so it keeps the new job even if
            // the storage write fails and is rolled back.
            this.SelectedJob = selectedJob;

            using (Transaction trans = new Transaction(Document, "Setting Current Job"))
            {
                trans.Start();
                try
                {
                    string jobName = this.SelectedJob.JobName;
                    string jobNumber = this.SelectedJob.JobNumber;
                    string address = this.SelectedJob.Address;

                    Dictionary<BimProExtensibleStorageManager.Settings, object> keyValuePairs = new Dictionary<BimProExtensibleStorageManager.Settings, object>();
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.JobID, SelectedJob.Id.ToString());
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.JobNumber, jobNumber);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.JobName, jobName);
                    // Choosing a job clears every stored package field. It blanks PackageName,
                    // DeliveryInstructions, Customer, Location and DueDate and sets PackageID to
                    // 0, so a package from an earlier job no longer stays assigned.
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.PackageName, string.Empty);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.PackageID, 0);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.DeliveryInstructions, string.Empty);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.Customer, string.Empty);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.Location, string.Empty);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.DueDate, string.Empty);

                    BimProExtensibleStorageManager.Instance.SetValues(keyValuePairs);

                    if (UpdateProjectInfo)
                    {
                        ProjectInfo projectInfo = Document.ProjectInformation;
                        projectInfo.Number = jobNumber;
                        projectInfo.Name = jobName;
                        projectInfo.Address = address;
                        // An existing building name is kept; only a blank one is filled from the
                        // model's file name without extension, e.g. Tower.rvt gives Tower.
                        if (string.IsNullOrWhiteSpace(projectInfo.BuildingName))
                        {
                            projectInfo.BuildingName = Path.GetFileNameWithoutExtension(Document.PathName);
                        }
                    }
                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                    Log.Instance.Error(ex);
                }
            }
        }

        /// <summary>
        /// Writes the package fields to storage; Customer is not among them, so it keeps whatever
        /// value it already has.
        /// </summary>
        public void AssignPackageToModel(Package selectedPackage)
        {
            this.SelectedPackage = selectedPackage;
            using (Transaction trans = new Transaction(Document, "Setting Current Package"))
            {
                trans.Start();
                try
                {
                    Dictionary<BimProExtensibleStorageManager.Settings, object> keyValuePairs = new Dictionary<BimProExtensibleStorageManager.Settings, object>();
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.PackageName, SelectedPackage.PackageName);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.PackageID, SelectedPackage.Id);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.DeliveryInstructions, SelectedPackage.Description);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.Location, SelectedPackage.JobSiteAddress);
                    keyValuePairs.Add(BimProExtensibleStorageManager.Settings.DueDate, SelectedPackage.DueDate);

                    BimProExtensibleStorageManager.Instance.SetValues(keyValuePairs);

                    trans.Commit();
                }
                catch (Exception ex)
                {
                    trans.RollBack();
                    Log.Instance.Error(ex);
                }
            }
        }

        /// <summary>
        /// Applies the selected job and package to every captured element in one transaction, and
        /// for an assembly also to each of its still-valid members. The progress bar counts
        /// top-level elements only. Cancelling returns before Commit, so none of the changes made
        /// so far are committed, and any exception rolls back the whole batch.
        /// </summary>
        public void UpdateElements()
        {
            using (Transaction trans = new Transaction(this.Document, "Packages"))
            {
                using (var pf = new ProgressForm("Assign Package", "Assigning Packages to Elements:" + Environment.NewLine, this.Elements.Count(), true, true, true))
                {
                    try
                    {
                        trans.Start();
                        pf.Show();
                        foreach (var element in this.Elements)
                        {
                            if (pf.IsCancelled)
                                return;

                            this.updateParameters(element);

                            if (element is AssemblyInstance asmbly)
                            {
                                var members = asmbly.GetMembers(asmbly.Document, false).ToList();

                                foreach (var member in members)
                                {
                                    if (member.IsValidObject)
                                        this.updateParameters(member);
                                }
                            }
                            pf.Increment();
                        }
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        trans.RollBack();
                        BradeLia.Logging.Log.Instance.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Each shared parameter is found by its GUID and skipped when the element lacks it or it
        /// is read-only. The job id is written as text or as a number to match the parameter's
        /// storage type, whereas the package id is always written as text.
        /// </summary>
        void updateParameters(Element element)
        {
            var paramJName = element.get_Parameter(PropDefs.BIMPro.m_job_name.Guid);
            if (paramJName != null && !paramJName.IsReadOnly)
                paramJName.Set(this.SelectedJob.JobName);

            var paramJNumber = element.get_Parameter(PropDefs.BIMPro.m_job_number.Guid);
            if (paramJNumber != null && !paramJNumber.IsReadOnly)
                paramJNumber.Set(this.SelectedJob.JobNumber);

            var paramPName = element.get_Parameter(PropDefs.BIMPro.m_package_name.Guid);
            if (paramPName != null && !paramPName.IsReadOnly)
                paramPName.Set(this.SelectedPackage.PackageName);

            var paramJID = element.get_Parameter(PropDefs.BIMPro.m_job_id.Guid);
            if (paramJID != null && !paramJID.IsReadOnly)
            {
                if (paramJID.StorageType == StorageType.String)
                    paramJID.Set(this.SelectedJob.Id.ToString());
                else
                    paramJID.Set(this.SelectedJob.Id.Value);
            }

            var paramPID = element.get_Parameter(PropDefs.BIMPro.m_package_id.Guid);
            if (paramPID != null && !paramPID.IsReadOnly)
                paramPID.Set(this.SelectedPackage.Id.ToString());
        }
    }
    #endregion
}
