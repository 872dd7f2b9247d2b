/*
 * Fills and maintains the Spools list: one data model per assembly instance in the Revit document.
 * LoadData restarts a background load that sets up jobs, packages, upload settings, PDF print
 * setting names and the sheet lookup, then collects assemblies according to SpoolSource. Once the
 * load finishes, LoadData refreshes the view on the dispatcher. RemoveDeletedSpool,
 * UpdateModifiedSpool and AddAsSpool react to single element ids, and changes to member elements
 * go through reloadSpool. Spools, _cts, _loadTask and _sheets are shared between the loader and
 * these handlers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement;
using Microsoft.Win32;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.UI.Extensions;
using PriraFen;
using PriraFen.Controllers_2_5;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Task = System.Threading.Tasks.Task;
using BradeLia.Revit.PropertyData;
using System.Windows;
using ViewFrames_Revit.Sheets;
using System.Windows.Threading;
using BradeLia.Revit.Utilities;
using ViewFrames_Revit;
using System.ComponentModel;
using System.Threading.Tasks;
using Dimensions_Revit;
using BradeLia.Common;
using BradeLia.Revit;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Data;
using CydeVio.UserControls.ViewModels;
using System.Reflection;
using System.Windows.Media.TextFormatting;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO.Compression;
using ObroLix.HELPERS.Application;
using Newtonsoft.Json.Linq;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDataModel_Revit : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IScopeBoxController, IGhostVisibilityController, IRetainVisibilityGraphicsController
    {
        #region Incoming methods
        public void LoadData(View currentActiveView = null)
        {
            // Cancelling only signals the previous token. The old task is not awaited, so it stops
            // at its next token check and may still be running when the new task starts.
            if (_loadTask != null && !_loadTask.IsCompleted)
            {
                _cts.Cancel();
            }

            // A fresh source is made on every call so the new task's token is never the one just
            // cancelled.
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            // The active view is read here on the calling thread and captured for the ActiveView
            // branch inside the task.
            View activeView = Document.ActiveView;

            int jobId = 0;
            int packageId = 0;

            // If the stored JobID is not a string, "as string" yields null and TryParse fails, so
            // jobId stays 0. Unparsable text also leaves it at 0.
            int.TryParse(BimProExtensibleStorageManager.Instance.GetValue
                (BimProExtensibleStorageManager.Settings.JobID) as string, out jobId);
            // PackageID is unboxed straight to int, and a missing value leaves packageId at 0.
            var number = BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.PackageID);
            if (number != null) packageId = (int)number;

            // Passing the token to Task.Run means a load cancelled before it starts never runs its
            // body.
            _loadTask = Task.Run(() =>
            {
                try
                {

                    // Each stage is preceded by a token check, so a superseded load returns
                    // between stages rather than midway through one.
                    if (token.IsCancellationRequested)
                        return;
                    initializeJobs(jobId);


                    if (token.IsCancellationRequested)
                        return;
                    initializePackages(packageId);


                    if (token.IsCancellationRequested)
                        return;
                    readUploadSettings();

                    var printSettingNames = new List<string>();
                    // Only names not already in PrintSettings are added, so repeated loads do not
                    // duplicate entries.
                    printSettingNames = ExportPDFSettings.ListNames(Document).ToList();

                    // Add print settings
                    foreach (var p in printSettingNames.Where(q => !PrintSettings.Contains(q)))
                    {
                        PrintSettings.Add(p);
                    }
        

                    if (token.IsCancellationRequested)
                        return;

                    // Collect sheets on background thread
                    _sheets = new FilteredElementCollector(Document)
                        .OfClass(typeof(ViewSheet))
                        .Cast<ViewSheet>()
                        .ToDictionary(k => k.Id, v => v);


                    IEnumerable<AssemblyInstance> assemblyInstances = null;

                    // The current selection is read for every source and later passed to
                    // buildAssemblyDataModel, not only when SpoolSource is Selection.
                    ICollection<ElementId> ids = _uiDoc.Selection.GetElementIds();      
                    if(SpoolSource == SpoolSource.Selection)
                    {
                        // With nothing selected, the branch uses an empty sequence instead of
                        // building a collector over an empty id set.
                        if (ids.Any())
                        {
                            assemblyInstances = new FilteredElementCollector(Document, ids)
                              .OfClass(typeof(AssemblyInstance))
                              .Cast<AssemblyInstance>()
                              .ToList();
                        }
                        else
                        {
                            assemblyInstances = Enumerable.Empty<AssemblyInstance>();
                        }
                    }
                    else if (SpoolSource == SpoolSource.ActiveView)
                    {
                        // A collector scoped to the view id limits results to assemblies visible
                        // in the captured active view.
                        assemblyInstances = new FilteredElementCollector(Document, activeView.Id)
                          .OfClass(typeof(AssemblyInstance))
                          .Cast<AssemblyInstance>()
                          .ToList();
                    }
                    else
                    {
                        // Any other SpoolSource value takes every assembly instance in the
                        // document.
                        assemblyInstances = new FilteredElementCollector(Document)
                          .OfClass(typeof(AssemblyInstance))
                          .Cast<AssemblyInstance>()
                          .ToList();
                    }
                    if (token.IsCancellationRequested)
                        return;

                    if (assemblyInstances != null && assemblyInstances.Any())
                    {
                        foreach (var assembly in assemblyInstances)
                        {
                            if (token.IsCancellationRequested)
                                return;

                            var assemblyDataModel = buildAssemblyDataModel(assembly, ids);
                            // Spools is not cleared before loading. A new model is added only if
                            // it is non-null and its AssemblyId is not already listed, so a reload
                            // adds just the missing assemblies.
                            if(assemblyDataModel != null && !Spools.Any(s => s is AssemblyDataModel_Revit a && a.AssemblyId == assemblyDataModel.AssemblyId))
                            {
                                Spools.Add(assemblyDataModel);
                            }
                        }
                    }

                    if (token.IsCancellationRequested)
                        return;

                    // Invoke blocks the background thread until this UI work ends. The view
                    // refresh, OnDataLoaded, the IsDataAlreadyLoaded flag and
                    // UpdateAfterDataLoaded run in that order.
                    Dispatcher.Invoke(() =>
                    {
                        NotifyPropertyChanged("SpoolsView", () => SpoolsView.Refresh());
                        OnDataLoaded?.Invoke(this, EventArgs.Empty);
                        IsDataAlreadyLoaded = true;
                        // Set visible items
                        UpdateAfterDataLoaded();
                    });
                }
                catch (OperationCanceledException)
                {
                  
                }
            }, token);
        }

        /// <summary>
        /// If the id is an assembly, the first spool with that AssemblyId is removed. Otherwise the
        /// first spool holding the id as a member has it removed from MemberIds and is rebuilt; any
        /// later matching spools are left as they are.
        /// </summary>
        public void RemoveDeletedSpool(ElementId deletedId)
        {
            if (deletedId == null)
                return;

            if (Spools.OfType<AssemblyDataModel_Revit>().Any(s => s.AssemblyId == deletedId))
            {
                var spool = Spools.OfType<AssemblyDataModel_Revit>().First(s => s.AssemblyId == deletedId);
                Spools.Remove(spool);
            }
            else
            {
                if (Spools.OfType<AssemblyDataModel_Revit>().Any(s => s.MemberIds.Contains(deletedId)))
                {
                    var spool = Spools.OfType<AssemblyDataModel_Revit>().First(s => s.MemberIds.Contains(deletedId));

                    spool.MemberIds.Remove(deletedId);
                    reloadSpool(spool);
                }
            }
        }

        /// <summary>
        /// If the id is an assembly, every spool with that AssemblyId is removed and none is
        /// rebuilt here. If it is a member id, every spool containing it is trimmed and rebuilt.
        /// </summary>
        public void UpdateModifiedSpool(ElementId modifiedId)
        {
            if (modifiedId == null)
                return;

            if (Spools.OfType<AssemblyDataModel_Revit>().Any(s => s.AssemblyId == modifiedId))
            {
                // ToList copies the matches first, because removing from Spools while enumerating
                // it would break the enumeration.
                var modifiedSpools = Spools.OfType<AssemblyDataModel_Revit>().Where(s => s.AssemblyId == modifiedId).ToList();

                foreach(var spool in modifiedSpools)
                {
                    Spools.Remove(spool);
                }
                
            }
            else
            {
                if (Spools.OfType<AssemblyDataModel_Revit>().Any(s => s.MemberIds.Contains(modifiedId)))
                {
                    // The matches are materialized first because reloadSpool removes each spool
                    // from, and adds its rebuilt model to, the Spools list being searched.
                    var modifiedSpools = Spools.OfType<AssemblyDataModel_Revit>().Where(s => s.MemberIds.Contains(modifiedId)).ToList();


                    foreach (var spool in modifiedSpools)
                    {
                        spool.MemberIds.Remove(modifiedId);
                        reloadSpool(spool);
                    }
                }
            }
        }

        // The model is rebuilt from the assembly's current member ids, not from the trimmed
        // MemberIds list, keeps its row's selection and replaces the listed spool.
        private void reloadSpool(AssemblyDataModel_Revit spool)
        {
            var reloadedSpool = buildAssemblyDataModel(spool.Assembly, spool.Selected, spool.Assembly.GetMemberIds());
            // Managers whose exact type is AssemblyProvider are removed from each old element;
            // subclasses are kept. ToList copies them first so removal does not disturb the
            // enumeration.
            foreach (var bimProElement in spool.AssemblyBIMProElements)
            {
                var managers = ((BIMProElement_Revit)bimProElement).Managers;
                foreach (var manager in managers.Where(x => x.GetType() == typeof(AssemblyProvider)).ToList())
                    managers.Remove(manager);
            }
            Spools.Remove(spool);
            // If the rebuild returns null, the spool simply disappears from the list.
            if (reloadedSpool != null)
                Spools.Add(reloadedSpool);
        }

        /// <summary>
        /// Null ids and ids with no element in the document are ignored. Any other element type
        /// besides the two handled below is also ignored.
        /// </summary>
        public void AddAsSpool(ElementId addedId)
        {
          
            if (addedId == null)
                return;

            var element = Document.GetElement(addedId);

            if (element == null)
                return;

           

                if (element is AssemblyInstance)
                {
                    var selectedAssembly = element as AssemblyInstance;

                    // A directly added assembly is built from its own member ids and appended
                    // without an AssemblyId duplicate check.
                    var assemblyDataModel = buildAssemblyDataModel(selectedAssembly, selectedAssembly.GetMemberIds());
                    Spools.Add(assemblyDataModel);
                }
                else if (element is FabricationPart)
                {
                    var fabPart = element as FabricationPart;

                    // A fabrication part whose ItemCustomId is -1 does not produce a spool.
                    if (fabPart.ItemCustomId == -1)
                        return;


                    // A part is mapped to its owning assembly, and a part with no assembly is
                    // skipped.
                    var assembly = fabPart.GetAssembly();

                    if (assembly == null)
                        return;

                    // The part's assembly is skipped if it is already listed, so adding several
                    // parts of one assembly yields a single spool.
                    if (Spools.OfType<AssemblyDataModel_Revit>().Any(s => s.AssemblyId == assembly.Id))
                        return;
                

                    var assemblyDataModel = buildAssemblyDataModel(assembly, assembly.GetMemberIds());
                    Spools.Add(assemblyDataModel);
                }
            
        }


        #endregion
       
    }
}
