/*
 * Exports MAJ files for the selected spools, writes a print setting onto a spool parameter, and
 * loads the spool list for the Revit manager view. CreateMAJ first makes sure a job and package
 * exist, saving any new one to XML or creating a drafting package under the job's master package.
 * It then checks the selection, asks for a folder, and can write fabrication notes in one
 * transaction before saving the MAJ file. InitializeForRevit clears CurrentJob and CurrentPackage,
 * reads the stored job and package IDs, and then collects sheets and assemblies on a worker task.
 * It returns to the dispatcher to refresh SpoolsView and raise OnDataLoaded.
 */
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.DB.ExtensibleStorage;
using PriraFen.Controllers_2_5;
using BradeLia.Logging;
using CydeVio.UserControls.ViewModels;
using System.Diagnostics;
using ObroLix.ProjectManagement;
using System.Threading.Tasks;
using ViewFrames_Revit.Sheets;
using Dimensions_Revit;
using Autodesk.Revit.DB.Structure;
using System.Threading;
using BradeLia.XMLSettings;
using System.Linq;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using BradeLia.Controllers;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using Elements;
using System.IO;
using System;
using BradeLia.Revit.Application;
using System.Reflection;
using System.ComponentModel;


using Application = Autodesk.Revit.ApplicationServices.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using static Autodesk.Revit.DB.SpecTypeId;
using BradeLia.UI.Extensions;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        #region Revit specific

        #region Protected parameter actions

        /// <summary>
        /// Throws if a job or package cannot be created. It returns quietly if the selection check
        /// fails, the folder dialog is cancelled, or the user declines a partial export.
        /// </summary>
        private void CreateMAJ()
        {
            var job = CurrentJob;
            var package = CurrentPackage;
            // Job and package are passed by ref so the check can replace them. The result says
            // which one is new and must be saved before spools can be exported.
            var result = PackageRequired.CheckRequiredFields(ref job, ref package);

            if (result == PackageRequired.Results.REQUIRED_NEW_PACKAGE)
            {
                //Load the new package
                if (package != null)
                {
                    //We must enter the package into any parameters that require it
                    WritePackageToXML(package);

                }
                else
                {
                    // The check asked for a new package but did not supply one, so the export
                    // stops here.
                    throw new Exception("Could not add update the package for your spools.");
                }
            }
            else if (result == PackageRequired.Results.REQUIRED_NEW_JOB)
            {
                if (job != null)
                {
                    WriteJobToXML(job);
                }
                else
                {
                    throw new Exception("Could not add job to project");
                }

            }
            else if (result == PackageRequired.Results.REQUIRED_NEW_DRAFTING_PACKAGE)
            {
                //Attempt to create a drafting package

                bool successfulDraftingPkgCreate = false;

                // A drafting package needs a job that has a master package. A null job, a null
                // master, or a failed create response all leave the flag false and reach the throw
                // below.
                if (job != null)
                {
                    if (job.MasterPackage != null)
                    {
                        DraftingPackage draftingPackage = new DraftingPackage(job.MasterPackage);

                        //Add drafting package to master pkg
                        MasterPackage masterPkg = (MasterPackage)job.MasterPackage;
                        // The drafting package counts as created only when the master accepts it.
                        // Only then is it written to XML as the current package.
                        var response = masterPkg.CreateAndAddDraftPkg(draftingPackage);

                        if (response.IsSuccessStatusCode)
                        {
                            package = draftingPackage;
                            WritePackageToXML(package);

                            successfulDraftingPkgCreate = true;

                        }


                    }


                }

                if (!successfulDraftingPkgCreate)
                {
                    throw new Exception("Could not add drafting package to master");
                }

            }


            // Syncs the package's cart data to the job's cart before any spool data is written.
            if (CurrentJob.JobCart != null)
            {
                CurrentPackage.EnsureCartInfoMatchesJobCart(CurrentJob);
            }

            List<Autodesk.Revit.DB.ElementId>? selectedElementIds = IdsFromModelSelection().ToList();

            if (selectedElementIds == null)
            {
                return;
            }

            // With notes enabled, every selected element must be an assembly. Selecting 3 elements
            // of which 2 are assemblies gives 2 != 3, so the dialog shows and nothing is exported.
            if (ExportMAJSettings.WriteToFabricationNotes && selectedElementIds.Where(i => Document.GetElement(i) is Autodesk.Revit.DB.AssemblyInstance).Count() != selectedElementIds.Count)
            {
                TaskDialog.Show("Not All Spools are Selected", "Not all the selected spools are registered as spools assemblies. Please make all selected elements into assemblies and register them as spools before updating fabrication notes");
                return;
            }

            string folderPath;

            using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                // The dialog opens at the last folder used. That folder is updated only when the
                // user confirms with OK.
                fbd.SelectedPath = lastVisitedMajExportFolderPath;

                System.Windows.Forms.DialogResult fbdResult = fbd.ShowDialog();

                if (!(fbdResult == System.Windows.Forms.DialogResult.OK))
                {
                    return;
                }

                lastVisitedMajExportFolderPath = fbd.SelectedPath;
                folderPath = fbd.SelectedPath;
            }

            //Export MAJ
            bool fabricationNotesUpdateFailed = false;
            List<string> failedSpools = new List<string>();
            List<AssemblyDataModel_Revit> succesfullyUpdatedSpools = new List<AssemblyDataModel_Revit>();

            if (ExportMAJSettings.WriteToFabricationNotes)
            {
                // All note writes share one transaction, so a rollback undoes every spool's notes
                // together.
                using (Transaction t = new Transaction(Document, "Export MAJ - Updating Fabrication Notes"))
                {
                    t.Start();
                    // Iterates SelectedSpools, not the element IDs checked above. Each spool ends
                    // up in either the failed list or the exported list.
                    foreach (var item in SelectedSpools)
                    {
                        var memberIds = item.Assembly.GetMemberIds();

                        // Only members that are FabricationParts receive notes. Other members of
                        // the assembly are skipped.
                        IEnumerable<FabricationPart> fabricationParts = memberIds.Select(i => Document.GetElement(i)).OfType<FabricationPart>();

                        if (!writeToFabricationNotes(fabricationParts))
                        {
                            fabricationNotesUpdateFailed = true;
                            failedSpools.Add(item.SpoolName);

                        }
                        else
                        {
                            succesfullyUpdatedSpools.Add(item);
                        }
                    }

                    if (fabricationNotesUpdateFailed)
                    {
                        // If every spool failed, the method returns without committing. Revit
                        // rolls back a transaction that is disposed before being committed.
                        if (succesfullyUpdatedSpools.Count == 0)
                        {
                            TaskDialog.Show("Error", "Not a single spool with a valid package were selected.");
                            return;
                        }
                        else
                        {
                            // Answering Yes keeps the notes already written and exports only the
                            // spools that succeeded. Answering No undoes all the notes and exports
                            // nothing.
                            var tdResult = TaskDialog.Show("Only MAJs for spools with a valid package can be exported", "Export only valid packages?", TaskDialogCommonButtons.Yes |
                                   TaskDialogCommonButtons.No);
                            if (tdResult == TaskDialogResult.No)
                            {
                                t.RollBack();
                                return;
                            }

                        }
                    }


                    t.Commit();
                }

            }
            else
            {
                // Without note writing there is no per-spool check, so every selected spool is
                // exported.
                succesfullyUpdatedSpools = SelectedSpools.ToList();
            }

            SaveMAJFile(Document, succesfullyUpdatedSpools, folderPath);

            // Spools that failed are reported after the export, so the user sees which ones the
            // MAJ file leaves out.
            if (failedSpools.Count > 0)
            {
                TaskDialog.Show("Some spools failed to export", "Spools: \n" + string.Join("\n", failedSpools));
            }

            if (Directory.Exists(folderPath))
            {
                Process.Start("explorer.exe", folderPath);
            }
            // Re-runs the view filters so the list reflects any parameter changes made during the
            // export.
            ApplyFilters();
        }


        #endregion
        #endregion



        #region Overrides

        /// <summary>
        /// The setting is written in a transaction according to the parameter's storage type, and
        /// then the base model is updated.
        /// </summary>
        protected internal override void UpdatePrintSetting(AssemblyDataModel assemblyDataModel, string settingName)
        {
            var parameter = GetSpoolParameter(PropDefs.BIMPro.m_drawing_pdf_setting);
            // If the parameter is missing, the user may add it. The setting is not written in this
            // call either way, so it has to be assigned again afterwards.
            if (parameter is null)
            {
                if (System.Windows.Forms.MessageBox.Show($"The SpoolParameter {PropDefs.BIMPro.m_drawing_pdf_setting.PropertyName} is required to assign a print setting. Would you like to add it to your project?", $"Add {PropDefs.BIMPro.m_drawing_pdf_setting.PropertyName}", System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                {
                    AddSpoolParameter(PropDefs.BIMPro.m_drawing_pdf_setting);
                }
                else
                {
                    Log.Instance.Error($"Failed to assign print setting `{settingName}` to spool {assemblyDataModel.SpoolName}");

                }

                return;
            }
            BradeLia.Revit.Utilities.TransactionUtils.WrapInTransaction(Document, () =>
            {
                // A string parameter takes the name as is. Integer and double parameters need a
                // numeric name: "3" sets 3, while "A3" logs an error and leaves the value
                // unchanged. Any other storage type is left untouched without a log entry.
                if (parameter.StorageType == StorageType.String)
                {
                    parameter.Set(settingName);
                }
                else if (parameter?.StorageType == StorageType.Integer)
                {

                    int value;
                    if (int.TryParse(settingName, out value))
                    {
                        parameter.Set(value);

                    }
                    else
                    {
                        Log.Instance.Error($"Failed to set parameter {parameter.Definition.Name} because {settingName} is not an integer", new StackTrace());
                    }
                }

                else if (parameter?.StorageType == StorageType.Double)
                {
                    double value;
                    if (double.TryParse(settingName, out value))
                    {
                        parameter.Set(value);

                    }
                    else
                    {

                        Log.Instance.Error($"Failed to set parameter {parameter.Definition.Name} because {settingName} is not a double", new StackTrace());
                    }
                }

            }, "Update Print Setting");
            // Runs even when parsing failed, so the base model can hold a name the parameter does
            // not.
            base.UpdatePrintSetting(assemblyDataModel, settingName);
        }


        #endregion

        public void InitializeForRevit(CancellationToken token = default(CancellationToken))
        {
            // The view sorts by print setting name descending, then by sheet ascending, then by
            // spool name descending. Each later key only breaks ties in the earlier ones.
            SpoolsView.SortDescriptions.Add(new SortDescription("PrintSettingName", ListSortDirection.Descending));
            SpoolsView.SortDescriptions.Add(new SortDescription("Sheet", ListSortDirection.Ascending));

            SpoolsView.SortDescriptions.Add(new SortDescription("SpoolName", ListSortDirection.Descending));
            //Clear the below values to fix duplicate spool printing issue
            CurrentJob = null;
            CurrentPackage = null;
            PackageName = null;
            packageIsNew = false;


            JobName = null;

            // The active view is read here, on the calling thread, and the worker task uses it for
            // the ActiveView source.
            var activeView = Document.ActiveView;

            int jobId = 0;
            int packageId = 0;

            // The job ID is stored as a string. If it is missing or not numeric, TryParse leaves
            // jobId at 0.
            int.TryParse(BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobID) as string, out jobId);

            // The package ID is stored as a boxed int and is cast directly. A missing value leaves
            // packageId at 0.
            object storedPackageId = BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.PackageID);
            if (storedPackageId != null)
            {
                packageId = (int)storedPackageId;
            }

            // Passing the token means a cancellation before the task starts stops it from running
            // at all.
            Task.Run(() => {

                // The token is checked between stages, so a cancellation returns before the next,
                // more expensive step. OperationCanceledException from the called initializers
                // ends the load quietly.
                try
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    initializeJobs(jobId);

                    initializePackages(packageId);

                    readUploadSettings();

                    var rawSettings = ExportPDFSettings.ListNames(Document).ToList();

                    // Appends only names not already listed, so running initialization again does
                    // not duplicate print settings.
                    foreach (var q in rawSettings.Where(q => !PrintSettings.Contains(q)))
                    {
                        PrintSettings.Add(q);
                    }

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Maps every sheet in the document by ElementId for later lookup by the spool
                    // models.
                    _sheets = (from ViewSheet k in new FilteredElementCollector(Document).OfClass(typeof(ViewSheet))
                               select k).ToDictionary(k => k.Id, v => v);

                    IEnumerable<AssemblyInstance> spools = null;

                    // The current selection serves as the Selection spool source and is also
                    // passed to each model being built.
                    ICollection<ElementId>? activeIds = _uiDoc.Selection.GetElementIds();

                    //Get Spools depending on SpoolSource setting
                    if (SpoolSource == SpoolSource.Selection)
                    {
                        // Selected elements that are not assemblies are dropped by the class
                        // filter.
                        if (activeIds.Any())
                        {
                            spools = (from AssemblyInstance s in new FilteredElementCollector(Document, activeIds).OfClass(typeof(AssemblyInstance)) select s).ToList();

                        }
                        else
                        {
                            // An empty selection yields no spools rather than falling back to the
                            // whole document.
                            spools = Enumerable.Empty<AssemblyInstance>();
                        }
                    }
                    else if (SpoolSource == SpoolSource.ActiveView)
                    {
                        // Limits the collection to assemblies visible in the view captured before
                        // the task started.
                        spools = (from AssemblyInstance s in new FilteredElementCollector(Document, activeView.Id).OfClass(typeof(AssemblyInstance))
                                  select s).ToList();
                    }
                    else
                    {
                        // Any other SpoolSource value collects every assembly in the document.
                        spools = (from AssemblyInstance s in new FilteredElementCollector(Document).OfClass(typeof(AssemblyInstance)) select s).ToList();
                    }

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    if (spools != null && spools.Any())
                    {
                        // The settings file is read once, outside the loop, and its
                        // select-on-creation flag applies to every spool built.
                        SettingsXML<CreateSpoolSettings> xmlSettings = new SettingsXML<CreateSpoolSettings>(RevitRunTime.SettingsFileLocation);


                        foreach (AssemblyInstance spool in spools)
                        {
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }

                            AssemblyDataModel_Revit spoolModel = buildAssemblyDataModel(spool, xmlSettings.XMLSettings.SelectSpoolOnCreation, activeIds);

                            // The builder may return null, and such spools are skipped.
                            if (spoolModel != null)
                            {
                                // Spools is not cleared here, so entries are matched by
                                // AssemblyId. Items that are not Revit assembly models never count
                                // as matches.
                                if (!Spools.Any(s =>
                                {
                                    if (s is AssemblyDataModel_Revit spoolDataModel)
                                    {
                                        return spoolDataModel.AssemblyId == spoolModel.AssemblyId;
                                    }
                                    else return false;
                                }))
                                {
                                   Spools.Add(spoolModel);
                                }


                            }

                        }
                    }

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Invoke runs the delegate synchronously on the dispatcher thread. The view
                    // refresh and the listeners of OnDataLoaded therefore run on the UI thread
                    // while the worker waits.
                    Dispatcher.Invoke(() => {


                        NotifyPropertyChanged("SpoolsView", () => {
                            SpoolsView.Refresh();

                        });


                        OnDataLoaded?.Invoke(this, EventArgs.Empty);


                        // The loaded flag is set after OnDataLoaded has been raised and before
                        // UpdateAfterDataLoaded runs.
                        IsDataAlreadyLoaded = true;
                        UpdateAfterDataLoaded();


                    });
                }
                catch (OperationCanceledException)
                {
                }
            }, token);

        }

    }
}
