/*
 * Fills the spool manager for one job. The job and package ids set up the job, package and
 * upload-setting state. PDF export setting names without the reserved prefix go into
 * PrintSettings, and every sheet is cached by id. Assembly instances are then gathered from the
 * selection, the active view or the whole document, depending on SpoolSource. Each assembly
 * becomes a model through buildAssemblyDataModel and is added to Spools unless one with the same
 * AssemblyId is already there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using BradeLia;
using BradeLia.Revit;
using BradeLia.Revit.Application;
using BradeLia.Revit.Data;
using BradeLia.Revit.PropertyData;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;

using PriraFen.Controllers_2_5;

using Drawing = PriraFen.Controllers_2_5.Drawing;


using System.Windows.Media;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using Window = System.Windows.Window;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel,
        ITemporaryIsolateController,
        IViewController,
        System.ComponentModel.INotifyPropertyChanged,
        IScopeBoxController,
        IGhostVisibilityController,
        IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// jobObject is read dynamically, so it must expose JobId, PackageId and ActiveView, or a
        /// binder exception is thrown here. Cancellation is checked between stages, and IsBusy is
        /// cleared once the steps inside the try block end, however they end.
        /// </summary>
        public override void BuildJobs(object jobObject)
        {
            int jobId = (int)((dynamic)jobObject).JobId;
            int packageId = (int)((dynamic)jobObject).PackageId;
            View activeView = ((dynamic)jobObject).ActiveView;

            try
            {
                if (this.token.IsCancellationRequested)
                    return;

                this.initializeJobs(jobId);
                this.initializePackages(packageId);
                this.readUploadSettings();

                // Names of the PDF export settings stored in the document.
                var exportSettingList = ExportPDFSettings.ListNames(this.Document).ToList();
                // Export settings whose names start with "BradeLiaExportSetting" are kept out of
                // the print list.
                foreach (var exportSetting in exportSettingList.Where(e => !e.StartsWith("BradeLiaExportSetting")))
                    this.PrintSettings.Add(exportSetting);

                if (token.IsCancellationRequested) return;

                // Every sheet in the document, keyed by its ElementId; element ids are unique
                // within a document, so ToDictionary meets no duplicate keys.
                this._sheets = new FilteredElementCollector(this.Document)
                    .OfClass(typeof(ViewSheet))
                    .Cast<ViewSheet>()
                    .ToDictionary(k => k.Id, v => v);

                IEnumerable<AssemblyInstance> selectedItems = null;
                // The selection is read whatever the source, because these ids are also passed to
                // buildAssemblyDataModel for each assembly.
                var selIds = this._uiDoc.Selection.GetElementIds();
                if (this.SpoolSource == SpoolSource.Selection)
                {
                    // Revit's id-list collector throws on an empty collection, so an empty
                    // selection yields no assemblies instead.
                    if (selIds.Any())
                        selectedItems = new FilteredElementCollector(this.Document, selIds).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();
                    else
                        selectedItems = Enumerable.Empty<AssemblyInstance>();
                }
                else if (this.SpoolSource == SpoolSource.ActiveView)
                    selectedItems = new FilteredElementCollector(this.Document, activeView.Id).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();
                else
                    selectedItems = new FilteredElementCollector(this.Document).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();

                if (token.IsCancellationRequested) return;
                if (selectedItems != null)
                {
                    if (selectedItems.Any())
                    {
                        // Spool creation settings are loaded once from the settings file, and
                        // their SelectSpoolOnCreation flag is passed to every assembly built
                        // below.
                        SettingsXML<CreateSpoolSettings> xML = new SettingsXML<CreateSpoolSettings>(RevitRunTime.SettingsFileLocation, null, null, true);

                        foreach (var assembly in selectedItems)
                        {
                            if (token.IsCancellationRequested) return;

                            AssemblyDataModel_Revit assemblyDataModel = this.buildAssemblyDataModel(assembly, xML.XMLSettings.SelectSpoolOnCreation, selIds);
                            // A null model means the assembly is skipped.
                            if (assemblyDataModel != null)
                            {
                                // Only existing AssemblyDataModel_Revit entries are compared: if
                                // Spools already holds a model with AssemblyId 42, a new model
                                // with that id is dropped, so repeated builds add no duplicates.
                                if (!this.Spools.Any(s => s is AssemblyDataModel_Revit m && m.AssemblyId == assemblyDataModel.AssemblyId))
                                    this.Spools.Add(assemblyDataModel);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {

            }
            finally
            {
                // Invoke runs the reset synchronously on the dispatcher's thread, so IsBusy
                // changes there even when BuildJobs runs on another thread.
                this.Dispatcher.Invoke(() =>
                {
                    this.IsBusy = false;
                });
            }
        }
    }
}
