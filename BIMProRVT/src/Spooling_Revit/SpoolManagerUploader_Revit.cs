/*
 * Uploads the selected spool drawings and their fabrication items from the open Revit model to an
 * external desktop app over named pipes, then writes the reply back into the model. Execute runs
 * the steps in order: it loads sheet settings and starts or finds the app, then sends an initial
 * message on a fixed pipe. Next it builds one batch: drawings grouped into packages, fabrication
 * objects attached to those packages, empty packages filtered out and mapping settings added. The
 * reply is read on a background task and applied through the dispatcher captured at construction.
 * SetParameters then saves upload parameters through the external event handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Elements;
using DrawingUtils = ObroLix.HELPERS.DrawingUtils;
using Log = BradeLia.Logging.Log;
using SolmeRia.Revit;
using Revit_Core.Extensions;
using System.Windows;
using System.Windows.Threading;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Creation;
using Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.ProjectManagement;
using ObroLix.ProjectManagement.Views;
using ObroLix.ProjectManagement.UI;
using ObroLix.BRADELIA.WPF;
using Revit_Core.Controllers;
using IxviDex.Entities;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.UI;
using Revit_Core.Controllers;
using IxviDex.Entities.Data;
using IxviDex.Entities.Messages.InitialMessages;
using IxviDex.Entities.Messages.ResponseMessages;
using ValleDex;
using static BradeLia.Logging.Analytics.Results;
using IxviDex.Entities.Messages.DataMessages.Responses;
using IxviDex;
using SolmeRia.Revit;
using ViewFrames_Revit.Sheets;
using SolmeRia;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Fab.Authentication;
using PriraFen.Controllers_2_5;
using BradeLia.Revit.PropertyData;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Revit;
using BradeLia.Revit.Extensions;

namespace Spooling_Revit
{
    /// <summary>
    /// Per-run state lives in the fields below, and Execute sets the document, settings and pool
    /// that every other member reads, so nothing else here works before Execute has begun.
    /// </summary>
    public class SpoolManagerUploader_Revit
    {
        /// <summary>
        /// The word shown in the balloon when a batch upload ends.
        /// </summary>
        private enum BatchUploadStatus
        {
            Success,
            Failure,
            Error,
        }

        /// <summary>
        /// The running-process check strips the extension from this name, and
        /// GetBradeLiaDesktopPath joins it with DESKTOP_APP_PATH to build the launch path.
        /// </summary>
        private const string WPF_APP_NAME = "BradeLia_DesktopApp.exe";
        private const string DESKTOP_APP_PATH = @"C:\ProgramData\FabPro\BradeLia_DesktopApp";

        /// <summary>
        /// SetParameters uses this handler to run its model edit inside a Revit API context. That
        /// edit is started from a task continuation, which is not guaranteed to run on Revit's API
        /// thread.
        /// </summary>
        private readonly ActionableEventHandler _externalEventHandler;

        /// <summary>
        /// Taken from the constructing thread. StartResponsePipe uses it to apply the pipe reply
        /// back on that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private UIDocument _uiDocument;
        private Document _doc;
        private BIMProElementPool _elementPool;

        private SpoolSheetSettings _spoolSheetSettings;
        private UploadDrawingsSettings _settings;

        /// <summary>
        /// Filled by extractMemberElements with every assembly member the pool resolves, and read
        /// by getAllFabProObjects. Nothing here clears it, so repeated Execute calls on one
        /// instance add to it.
        /// </summary>
        private List<BIMProElement_Revit> _bimproElements = new List<BIMProElement_Revit>();
        /// <summary>
        /// Holds assembly members the pool did not resolve but which are FabPro_MissingItem
        /// generic-model instances; getFabProObjectsToPush turns them into objects.
        /// </summary>
        private List<FamilyInstance> _missingElements = new List<FamilyInstance>();
        /// <summary>
        /// Every occurrence of "api" in the REST base URL becomes "fab", so a base path ending in
        /// /api/ yields one ending in /fab/. The balloon link in StartResponsePipe is resolved
        /// against this.
        /// </summary>
        private readonly Uri FabUri =
            new Uri(BradeLiaFabRestClient.Instance.Client.BaseUrl.OriginalString.Replace(@"api", "fab"));
        /// <summary>
        /// Set to 0 when the settings carry no job.
        /// </summary>
        private int _jobId;
        /// <summary>
        /// Keeps the objects sent in the batch so that updateFabProObjects can copy the server ids
        /// back onto them by GloballyUniqueId.
        /// </summary>
        private List<FabProObject> _fabProObjectsToBePushed = new List<FabProObject>();


        /// <summary>
        /// Dispatcher.CurrentDispatcher binds to the calling thread, creating a dispatcher for it
        /// if none exists. The reply is therefore handled on whichever thread constructs this
        /// object.
        /// </summary>
        public SpoolManagerUploader_Revit(
            ActionableEventHandler externalEventHandler)
        {
            _externalEventHandler = externalEventHandler;
            _dispatcher = Dispatcher.CurrentDispatcher;
        }
         
        public async Task Execute(UIDocument uiDocument, UploadDrawingsSettings settings)
        {
            // When settings are null or no spool view is selected, the method returns at once,
            // without even showing the progress form.
            if (settings == null || !settings.SelectedSpoolViews.Any())
            {
                return;
            }
            _settings = settings;

            _jobId = _settings.Job?.Id ?? 0;
            _uiDocument = uiDocument;
            _doc = _uiDocument.Document;
            _elementPool = new BIMProElementPool(_doc);
            // Forcing this on makes updateSpoolViewsWithJobPackage keep each view's own package
            // unless that view's PackageId is exactly 0.
            _settings.UseExistingPackages = true;

            // SetFormMessageAndIncrement adds progress messages during the drawing step and the
            // fabrication-object step.
            var progressForm = new ProgressForm("Uploading Spools", "Validating Data:" + Environment.NewLine, 4);

            try
            {
                // The sheet settings are loaded before the desktop app is started or found, and
                // both happen before anything is written to a pipe.
                _spoolSheetSettings = SpoolSheetSettings.GetFromModelOrUser(_doc);
                initializeProcess();

                var prodEnv = BradeLiaFabRestClient.Instance.CurrentApiUrl;
                
                var initialMessage = new BatchInitialMessage(_doc.Title, _settings.Job.JobName, _settings.IgnoreRevisions, prodEnv);
                
                // The initial message goes on the fixed MainPipe and names the per-batch pipe that
                // the full batch is written to further down.
                PipeHelper.Serialize(initialMessage, "MainPipe");
                var batch = new BatchDataMessage(initialMessage.PipeName);

                // The order matters. PrepareDrawings fills the element lists and creates one
                // package per job and package pair. prepareFabObjects only attaches objects to
                // packages that already exist, so objects whose package has no selected drawing
                // are left out. validateBatch then drops empty packages before the mapping
                // settings are attached.
                PrepareDrawings(progressForm, batch);
                prepareFabProObjects(_jobId, progressForm, batch);
                validateBatch(batch);
                prepareColumnMapperSettings(batch);

                // If validation inside PrepareDrawings failed, the batch is still sent here with
                // no packages, after validateBatch has shown its warning.
                PipeHelper.Serialize(batch, initialMessage.PipeName.ToString());
                
                progressForm.Close();
                
                // The blocking pipe read runs on a pool thread. The continuation starts
                // SetParameters once that task ends, whether it completed or faulted. ContinueWith
                // here yields a task of a task, so the await covers SetParameters being started,
                // not SetParameters finishing.
                await Task.Run(() =>
                StartResponsePipe(_jobId)
                ).ContinueWith(_ => SetParameters());
            }
            catch (Exception exception)
            {
                // Any exception from the steps above is only logged; the user gets no dialog from
                // this catch.
                Log.Instance.Error(exception);
            }
            
        }

        /// <summary>
        /// This runs after the reply has updated the selected spool views, so the parameters it
        /// writes include the returned ids and status. The whole edit is one transaction named
        /// Upload Drawings.
        /// </summary>
        private async Task SetParameters()
        {
            await _externalEventHandler.RaiseAsync(_doc, () =>
            {
                var spoolViews = _settings.SelectedSpoolViews.Values.ToList();

                TransactionUtils.WrapInTransaction(_doc, () => SpoolUploadFinished_ParameterExtensions.SetUploadParameters(_settings, spoolViews), "Upload Drawings");
            });
        }

        /// <summary>
        /// Every model change made while validating and preparing drawings is grouped into a single
        /// undo entry. On an exception the whole group is rolled back and logged, and the batch
        /// keeps whatever packages were added before the failure.
        /// </summary>
        private void PrepareDrawings(ProgressForm progressForm, BatchDataMessage batchMessage)
        {
            using (var transactionGroup = new TransactionGroup(_doc, "Upload Drawings"))
            {
                transactionGroup.Start();

                try
                {
                    var revitOpenViews = _uiDocument.GetOpenUIViews();
                    var view = ViewUtils.GetHangerView(_doc);

                    var openViewIds = new HashSet<ElementId>(revitOpenViews.Select((p) => p.ViewId));
                    // This flag is true when the hanger view is open in any window, not only when
                    // it is the active view.
                    var hangerWasActiveView = openViewIds.Contains(view.Id);

                    // Activating the hanger view and switching straight back opens it. The
                    // original set of open view ids is kept so the extra windows can be closed
                    // afterwards.
                    if (!hangerWasActiveView)
                    {
                        var tempView = _uiDocument.ActiveView;
                        _uiDocument.SetActiveView_Safe(view);

                        _uiDocument.SetActiveView_Safe(tempView);
                    }

                    // Validation writes parameters and may show a dialog. When it fails the group
                    // is still assimilated, so those edits stay, and no drawings are added to the
                    // batch.
                    if (!runDataValidation(_uiDocument, _settings.SelectedSpoolViews.Values.OfType<SpoolView_Revit>().Select(p => p.GetAssembly()), _spoolSheetSettings))
                    {
                        transactionGroup.Assimilate();
                        return;
                    }

                    var spoolViews = _settings.SelectedSpoolViews.Values.ToList();

                    SetFormMessageAndIncrement(progressForm, "Setting Assembly and Element Data:" + Environment.NewLine);
                    // This must run before prepareDrawings and before getAllFabProObjects, which
                    // read the element lists it fills.
                    extractMemberElements(spoolViews);

                    SetFormMessageAndIncrement(progressForm,
                        "Prepare Drawings to send into external app:" + Environment.NewLine);
                    prepareDrawings(_settings, spoolViews, batchMessage);

                    if (!hangerWasActiveView)
                    {
                        // Closes every view that was not open at the start, including the hanger
                        // view opened above.
                        _uiDocument.CloseExtraViews_Safe(openViewIds);
                    }


                    transactionGroup.Assimilate();
                }
                catch (Exception exception)
                {
                    transactionGroup.RollBack();
                    Log.Instance.Error(exception);
                }
               
            }
        }

        /// <summary>
        /// Errors while building or attaching objects are logged, and the batch keeps only its
        /// drawings. The pushed list is assigned before attaching, so it holds every object built
        /// even if attaching stops partway.
        /// </summary>
        private void prepareFabProObjects(int jobId, ProgressForm progressForm, BatchDataMessage batchMessage)
        {
            try
            {
                SetFormMessageAndIncrement(progressForm,
                        "Prepare FabPro Elements to send into external app:" + Environment.NewLine);
                var fabProObjects = getAllFabProObjects(jobId);
                _fabProObjectsToBePushed = fabProObjects;
                
                prepareFabObjects(fabProObjects, batchMessage);
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }
        }

        private void validateBatch(BatchDataMessage batch)
        {
            // Filtering runs first, so the check below sees only the remaining packages. The
            // message is only a warning; the batch is still sent afterwards.
            batch.FilterEmptyPackages();

            if (!batch.Packages.Any(p => p.FabProObjects.Any()))
            {
                MessageBox.Show("Packages do not contain a single work item.");
            }
        }

        private void prepareColumnMapperSettings(BatchDataMessage batchMessage)
        {
            //gets all revit spoolViews that are selected
            var selectedRevitSpoolViews =
                _settings.SelectedSpoolViews.Values.OfType<SpoolView_Revit>()
                        .Select(s => s.GetAssembly())
                        .ToList();

            batchMessage.MappingSettings = new BIMParameterMapper(_doc).GetMapSettings(selectedRevitSpoolViews);
        }

        private void SetFormMessageAndIncrement(ProgressForm form, string message)
        {
            form.SetMessage(message);
            form.Increment();
        }

        private List<FabProObject> getAllFabProObjects(int jobId)
        {
            // The factory reads stored parameter values instead of recalculating them. The Forge
            // model is posted before de-duplication, and Distinct relies on FabProObject's own
            // equality.
            var elementProcessor = new FabProObjectFactory(_doc, getExistingFabProObjectSettings(_spoolSheetSettings));

            var _fabProObjects = getFabProObjectsToPush(elementProcessor, _bimproElements, _missingElements, _settings);

            SendForgeModel(jobId, _fabProObjects);

            return _fabProObjects.Distinct().ToList();
        }

        private void prepareDrawings(UploadDrawingsSettings settings, List<SpoolView> spoolViewsToUpload, BatchDataMessage batchMessage)
        {
            // The job and package ids are filled in from settings first, where allowed, so the
            // checks below see the final ids.
            updateSpoolViewsWithJobPackage(settings, spoolViewsToUpload);

            // Each run gets a new GUID-named folder under the user's temp directory, so copies
            // never collide with those of earlier uploads.
            var tempPath = Environment.ExpandEnvironmentVariables(string.Format(@"%temp%\BRADELIA_{0}\", Guid.NewGuid()));

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            var spoolsWithNoJobId = new List<string>();
            var spoolsWithNoPackageId = new List<string>();

            foreach (var spoolView in spoolViewsToUpload)
            {
                // JobId is a string here and only the text 0 is skipped. A null JobId, which
                // updateSpoolViewsWithJobPackage leaves when settings have no job, passes this
                // check.
                if (spoolView.JobId == "0")
                {
                    spoolsWithNoJobId.Add(spoolView.SpoolName);
                    continue;
                }

                // A null PackageId counts as 0, so the view is skipped.
                if (spoolView.PackageId.GetValueOrDefault() <= 0)
                {
                    spoolsWithNoPackageId.Add(spoolView.SpoolName);
                    continue;
                }

                string pdfPath = null;

                // The PDF is copied into the temp folder, overwriting any file of the same name
                // there. If the copy fails the original path is sent instead; a view without a
                // valid path is sent with a null path.
                if (spoolView.HasValidPdfPath())
                {
                    var pdfCopyPath = Path.Combine(tempPath, Path.GetFileName(spoolView.PdfPath));
                    var copied = false;

                    try
                    {
                        System.IO.File.Copy(spoolView.PdfPath, pdfCopyPath, true);
                        copied = true;
                    }
                    catch (Exception e)
                    {
                        Log.Instance.Error(e, $"could not copy file to {pdfCopyPath}");
                    }

                    pdfPath = copied ? pdfCopyPath : spoolView.PdfPath;
                }

                var drawingInfo = spoolView.AsDrawingInfo(pdfPath);
                // Packages are keyed on both package id and job id. Two views with package 5 and
                // job 12 share one package message, while package 5 under job 13 gets a separate
                // one.
                var package = batchMessage.Packages.FirstOrDefault(p => p.PackageId == drawingInfo.PackageId
                                                                                    && p.JobId == drawingInfo.JobId);

                if (package == null)
                {
                    package = new PackageDataMessage(
                        drawingInfo.JobId, drawingInfo.PackageId, spoolView.PackageName);
                    batchMessage.Packages.Add(package);
                }

                package.Drawings.Add(drawingInfo);
            }

            // All skipped views of each kind are reported together in a single log line, not one
            // entry per view.
            if (spoolsWithNoJobId.Count > 0)
            {
                Log.Instance.Error("Drawing.JobId = 0 for " + string.Join(", ", spoolsWithNoJobId));
            }

            if (spoolsWithNoPackageId.Count > 0)
            {
                Log.Instance.Error("Drawing.PackageId = 0 for " + string.Join(", ", spoolsWithNoPackageId));
            }
        }

        private void prepareFabObjects(List<FabProObject> fabProObjects, BatchDataMessage batch)
        {
            // Outside BIM 360 models, the Revit file path is cleared on every object before any of
            // them are attached.
            if (!_doc.IsBIM360Model())
            {
                fabProObjects.ForEach(p => p.RevitFilePath = null);
            }

            var invalidElements = new List<string>();
            var elementsWithoutPackageIds = new List<string>();

            foreach (var fabProObject in fabProObjects)
            {
                var jobId = fabProObject.JobId ?? 0;
                // A null or non-positive job id, and after it a package id, makes the object be
                // skipped. The log entry uses the Revit element id when the object wraps a Revit
                // element.
                if (jobId <= 0)
                {
                    invalidElements.Add(
                        ParameterNames.GetLogElementId((fabProObject.BimProElement as BIMProElement_Revit)?.Element.Id));
                    continue;
                }

                var packageId = fabProObject.PackageId ?? 0;
                if (packageId <= 0)
                {
                    elementsWithoutPackageIds.Add(
                        ParameterNames.GetLogElementId((fabProObject.BimProElement as BIMProElement_Revit)?.Element.Id));
                    continue;
                }

                // An object whose job and package pair has no package from the drawing step is
                // dropped without any log entry.
                var package = batch.Packages
                                            .FirstOrDefault(p => p.PackageId == packageId && p.JobId == jobId);

                if (package != null)
                {
                    package.FabProObjects.Add(fabProObject.AsFabProInfo());

                    // Bend data is added only when the server feature flag is on and the object's
                    // form type is a bend; a null conversion adds nothing.
                    if (BradeLiaFabRestClient.Instance.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems) && fabProObject.FormType.IsBend())
                    {
                        var conduitBendData = fabProObject.AsConduitBendData();
                        var revitConduitBend = conduitBendData.AsRevitConduitBend(false);

                        if (revitConduitBend != null)
                        {
                            var conduitPushMessage = new ConduitDataMessage()
                            {
                                BendAngle_1 = revitConduitBend.BendAngle_1,
                                BendBenderType = revitConduitBend.BendBenderType,
                                BendDeduct = revitConduitBend.BendDeduct,
                                BendDimA = revitConduitBend.BendDimA,
                                BendDimB = revitConduitBend.BendDimB,
                                BendDimC = revitConduitBend.BendDimC,
                                BendDimD = revitConduitBend.BendDimD,
                                BendDimE = revitConduitBend.BendDimE,
                                BendMark1 = revitConduitBend.BendMark1,
                                BendMark2 = revitConduitBend.BendMark2,
                                BendMark3 = revitConduitBend.BendMark3,
                                BendMark4 = revitConduitBend.BendMark4,
                                Id = revitConduitBend.Id,
                                PreSpoolingId = revitConduitBend.PreSpoolingId,
                                RevitItemId = revitConduitBend.RevitItemId,
                                TypeId = revitConduitBend.TypeId,
                                GloballyUniqueId = fabProObject.GloballyUniqueId,
                                DrawingName = fabProObject.DrawingName
                            };

                            // The push flag is raised the first time any bend lands in this
                            // package and simply stays set for later bends.
                            if (!package.IsConduitPushRequired)
                            {
                                package.IsConduitPushRequired = true;
                            }

                            package.ConduitBends.Add(conduitPushMessage);
                        }
                    }
                }
            }

            if (invalidElements.Count > 0)
            {
                Log.Instance.Error("JobId = 0 for " + string.Join(", ", invalidElements));
            }

            if (elementsWithoutPackageIds.Count > 0)
            {
                Log.Instance.Error("PackageId = 0 for " + string.Join(", ", elementsWithoutPackageIds));
            }
        }

        private void SendForgeModel(int jobId, ICollection<FabProObject> _fabProObjects)
        {
            // Only BIM 360 models post a Forge model. An empty collection passes null, and
            // PostForgeModel then posts nothing.
            if (_doc.IsBIM360Model())
            {
                PostForgeModel(jobId, _fabProObjects.FirstOrDefault());
            }
            
        }

        /// <summary>
        /// Because Execute forces UseExistingPackages on, only views whose PackageId equals 0 take
        /// the job and package from settings. A null PackageId is not 0, so it is kept. With the
        /// flag off every view is overwritten, and a missing job or package in settings sets null.
        /// </summary>
        private static void updateSpoolViewsWithJobPackage(UploadDrawingsSettings _settings,
            List<SpoolView> _spoolViewsToUpload)
        {
            foreach (var spoolView in _spoolViewsToUpload)
            {
                if (_settings.UseExistingPackages && !(spoolView.PackageId is 0))
                    continue;

                spoolView.JobId = _settings.Job?.Id?.ToString();
                spoolView.PackageId = _settings.Package?.Id;
            }
        }

        /// <summary>
        /// Each returned drawing is matched to a selected view by package id and original name. A
        /// miss yields the default pair, whose null Value is skipped. Only fields that are present
        /// and non-empty in the reply overwrite the view, so blanks in the reply never erase stored
        /// values.
        /// </summary>
        private void assignSpoolViewIds(List<DrawingResponseDataMessage> _spoolViewsToUpload)
        {
            foreach (var _spoolView in _spoolViewsToUpload)
            {
                var spoolView =
                    _settings.SelectedSpoolViews
                                                        .FirstOrDefault(p => p.Value.PackageId == _spoolView.PackageId &&
                                                                                    p.Value.OriginalName == _spoolView.OriginalName)
                                                        .Value;

                if (spoolView == null)
                { continue; }

                spoolView.OriginalName = _spoolView.OriginalName;

                if (_spoolView.Id.HasValue)
                { spoolView.Id = _spoolView.Id.Value; }


                if (!String.IsNullOrEmpty(_spoolView.PercentComplete))
                {
                    spoolView.PercentComplete = _spoolView.PercentComplete;
                }
                if (!string.IsNullOrEmpty(_spoolView.FpBudget))
                {
                    spoolView.FpBudget = _spoolView.FpBudget;
                }
                if (!string.IsNullOrEmpty(_spoolView.HoursLeft))
                {
                    spoolView.HoursLeft = _spoolView.HoursLeft;
                }
                if (!string.IsNullOrEmpty(_spoolView.EstimatedTimeLeft))
                {
                    spoolView.EstimatedTimeLeft = _spoolView.EstimatedTimeLeft;
                }
                if (_spoolView.WorkFlowId != null)
                {
                    spoolView.WorkFlowId = _spoolView.WorkFlowId;
                }
                if (!string.IsNullOrEmpty(_spoolView.FabCompletedOn))
                {
                    spoolView.FabCompletedOn = _spoolView.FabCompletedOn;
                }
                if (_spoolView.WorkItemsCount != null)
                {
                    spoolView.WorkItemsCount = _spoolView.WorkItemsCount.Value;
                }
                if (!string.IsNullOrEmpty(_spoolView.WorkFlowName))
                {
                    spoolView.WorkFlowName = _spoolView.WorkFlowName;
                }
                if (!string.IsNullOrEmpty(_spoolView.Status))
                {
                    spoolView.Status = _spoolView.Status;
                }
            }
        }

        /// <summary>
        /// Copies the server ids onto the pushed objects by GloballyUniqueId. Replies with no match
        /// are ignored, and when two objects share an id only the first one is updated.
        /// </summary>
        private void updateFabProObjects(List<FabProResponseDataMessage> _fabProInfos)
        {
            foreach (var _fabProInfo in _fabProInfos)
            {
                var fabProObject = _fabProObjectsToBePushed.FirstOrDefault(f => f.GloballyUniqueId.Equals(_fabProInfo.GloballyUniqueId));
                if (fabProObject != null)
                { fabProObject.Id = _fabProInfo.Id; }
            }
        }

        /// <summary>
        /// Filters the elements and builds their objects, then appends subcomponents and missing
        /// items. Coordinates and drawing name are set last, on every entry, including the appended
        /// ones.
        /// </summary>
        private static List<FabProObject> getFabProObjectsToPush(FabProObjectFactory factory,
            List<BIMProElement_Revit> bimProElements, List<FamilyInstance> missingElements,
            UploadDrawingsSettings settings)
        {
            var sendableBimProElements = new List<BIMProElement_Revit>();
            foreach (var element in bimProElements)
            {
                // Direct shapes and elements without a category are never sent. A categorized
                // element must be in an assembly category, outside the calculation-invalid set,
                // and not marked Ignore.
                if (element.Element is DirectShape)
                    continue;


                if (element.Element.Category != null
                                        && BradeLia.Revit.ElementDistillation.CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)element.Element.Category.Id.GetValue_Integer()))
                {
                    if (BradeLia.Revit.ElementDistillation.CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)element.Element.Category.Id.GetValue_Integer()))
                        continue;

                    if (element.FormType == BradeLia.Common.Enumerations.FormType.Ignore)
                        continue;

                    sendableBimProElements.Add(element);
                }
            }

            // References are set on the filtered list, using the factory's pool, before the
            // objects are read from it.
            sendableBimProElements.SetDimensionableReferences(factory.ElementPool as BIMProElementPool, false, true);

            var fabProObjects = factory.ReadOrCreateFabProObjects<FabProObject_Revit>(sendableBimProElements.OfType<Elements.BIMProElement>().ToList());

            // This runs before subcomponents and missing items are added, so only top-level
            // objects take ids from settings or from their assembly here.
            updateNullPackageIds(settings, fabProObjects);
            // Subcomponents are read when any of the three flags is set, and each flag is passed
            // through to choose which kinds. When none is set, every object is marked with the
            // plain element subcomponent type.
            if (settings.UploadHangerCuts 
                || settings.UploadFabricationAncillaries 
                || settings.UploadFamilyInstanceSubComponents)
            {
                var subComponents = new List<FabProObject>();
                foreach (var elem in fabProObjects)
                {
                    elem.ReadSubcomponents(factory
                        , settings.UploadFamilyInstanceSubComponents
                        , settings.UploadFabricationAncillaries
                        , settings.UploadHangerCuts);

                    if (elem.Subcomponents != null && elem.Subcomponents.Count > 0)
                    {
                        subComponents.AddRange(elem.Subcomponents);
                    }
                }
                fabProObjects.AddRange(subComponents);
            }
            else
            {
                foreach (var elem in fabProObjects)
                {
                    elem.SubcomponentType = SubcomponentType.Element.GetDescription();
                }
            }

            // Missing items take their package id from a shared parameter on the element. A
            // missing parameter gives null, which prepareFabObjects later logs and skips.
            var missingElementFabProObjects = FabProObjectFactory.GetMissingItemFabProObjects(missingElements);

            foreach (var fabProObject in missingElementFabProObjects)
            {
                var elemid = (fabProObject.BimProElement as BIMProElement_Revit).Element.get_Parameter(KeyDefs.BIMPro.FpElementPackageId.GUID)?.AsInteger();
                fabProObject.PackageId = elemid;
            }

            fabProObjects.AddRange(missingElementFabProObjects);

            foreach (var fabProObject in fabProObjects)
            {
                fabProObject.Coordinates = fabProObject.BimProElement.GetCoordinates();
            }
            foreach (var fabProObject in fabProObjects)
            {
                // The drawing name comes from the element's sheet number parameter and is null
                // when the element lacks it; the cast expects every object to wrap a Revit
                // element.
                var drawingName = ((BIMProElement_Revit)fabProObject.BimProElement)
                    .Element.get_Parameter(BuiltInParameter.SHEET_NUMBER)?.AsString();
                fabProObject.DrawingName = drawingName;
            }

            return fabProObjects;
        }

        /// <summary>
        /// Fills a missing job id from settings and a missing package id from the parent assembly's
        /// package property, caching by assembly id. Ten members of assembly 4501 cost one lookup.
        /// A value that does not parse as an integer is never cached, so each member of that
        /// assembly repeats the lookup and stays null.
        /// </summary>
        private static void updateNullPackageIds(UploadDrawingsSettings settings,
            List<FabProObject> _fabProObjects)
        {
           var cachedParamValues = new Dictionary<int, int>();
           foreach(var fpObj in _fabProObjects)
            {
                if (fpObj.JobId == null || !fpObj.JobId.HasValue)
                {
                    fpObj.JobId = settings.Job?.Id;
                }
                if (fpObj.PackageId == null && int.TryParse(fpObj.BimProElement.AssemblyInstanceId, out var mAsmbInstId))
                {
                    if (cachedParamValues.ContainsKey(mAsmbInstId))
                        fpObj.PackageId = cachedParamValues[mAsmbInstId];
                    else
                    {
                        var parent = (fpObj as FabProObject_Revit).BimProElement.Element.Document.GetElement(ElementIdUtils.New(mAsmbInstId));
                        if (int.TryParse(PropDefs.BIMPro.m_package_id.GetProperty(parent)?.DisplayValue, out var pckgId))
                        {
                            cachedParamValues.Add(mAsmbInstId, pckgId);
                            fpObj.PackageId = cachedParamValues[mAsmbInstId];
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Writes element parameters for each assembly in one committed transaction, then checks
        /// the resulting objects. If any object is invalid, a dialog is shown, and a second
        /// transaction then clears the paint and temporary view mode. Returns false for a
        /// non-encodable drawing name or a blank required field, and true otherwise.
        /// </summary>
        private bool runDataValidation(UIDocument uiDoc, IEnumerable<AssemblyInstance> assemblies, SpoolSheetSettings spoolSheetSettings)
        {
            var invalidFabProObjects = new List<FabProObject>();
            var validFabProObjects = new List<FabProObject>();
            FabProObjectFactory validationFactory = null;

            var memberIds = new List<ElementId>();
            using (var transaction = new Transaction(_doc, "Data Validation"))
            {
                transaction.Start();
                try
                {
                    // The failures handler is attached only for the parameter writes and the
                    // read-back below, and is detached before commit.
                    _doc.Application.FailuresProcessing += new EventHandler<FailuresProcessingEventArgs>(FabPro1.SuppressSetParametersWarning);
                    var elementProcessor = new FabProObjectFactory(_doc, getNewFabProObjectSettings(spoolSheetSettings));

                    foreach (var assemblyInstance in assemblies)
                    {
                        var ids = assemblyInstance.GetMemberIds();
                        var bimproElements =
                            ids.Select(p => elementProcessor.ElementPool[p])
                                .OfType<BIMProElement_Revit>()
                                .ToList();

                        // Numbering is left untouched and an empty object list is passed, so only
                        // the element parameters are written.
                        SpoolSheet.SetElementParameters(elementProcessor, new List<FabProObject>(), bimproElements,
                            spoolSheetSettings, ObroLix.Spools.Views.NumberingApproach.DoNotSet, false);
                        memberIds.AddRange(ids);
                    }

                    // This must run inside this transaction because it regenerates the document
                    // and paints elements in the active view.
                    getInvalidFabProObjects(uiDoc, memberIds, out validFabProObjects, out invalidFabProObjects, out validationFactory);
                    _doc.Application.FailuresProcessing -= new EventHandler<FailuresProcessingEventArgs>(FabPro1.SuppressSetParametersWarning);


                    transaction.Commit();
                }
                catch (Exception exception)
                {
                    transaction.RollBack();
                    Log.Instance.Error(exception);
                }
            }

            if (invalidFabProObjects.Count > 0)
            {
                // The dialog is modal, so the overrides are cleared only after the user closes it.
                var dlg = new RunDrawingsDataValidationDlg(uiDoc, validationFactory, invalidFabProObjects);
                dlg.ShowDialog();
                using (var transaction = new Transaction(_doc, "Delete Validation View"))
                {
                    transaction.Start();
                    try
                    {
                        if (uiDoc.ActiveView.IsTemporaryViewPropertiesModeEnabled())
                        {
                            uiDoc.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryViewProperties);
                        }

                        // An empty override set clears the colours that were painted during
                        // validation.
                        var ogs = new OverrideGraphicSettings();

                        // An object can sit in both lists when only its drawing name failed, so
                        // Distinct stops it from being reset twice.
                        var items = (validFabProObjects.Concat(invalidFabProObjects)).Distinct();
                        foreach (var fabItem in items)
                        {
                            var bimElement = fabItem.BimProElement as BIMProElement_Revit;
                            uiDoc.ActiveView.SetElementOverrides(bimElement.Element.Id, ogs);
                        }

                        transaction.Commit();
                    }
                    catch (Exception exception)
                    {
                        transaction.RollBack();
                        Log.Instance.Error(exception);
                    }
                }
            }

            // A non-encodable drawing name stops the upload before any field is checked.
            var spoolNamesContainingInvalidChars = invalidFabProObjects.Where(x => !x.DrawingName.IsUTF8Encodable(true))
                .Select(x => x.DrawingName)
                .ToList();
            if (spoolNamesContainingInvalidChars.Count > 0)
            {
                TaskDialog.Show("Spool Name Error",
                    "Non Encodable Characters in Name:" + Environment.NewLine + String.Join(Environment.NewLine, spoolNamesContainingInvalidChars));
                return false;
            }

            var dataValidationErrors = new List<string>();
            // This check tests description and material, plus both end preps for cuts, but not
            // Size. An object flagged only for a blank Size therefore does not stop the upload.
            // The first failing object returns false.
            foreach (var fabItem in invalidFabProObjects)
            {
                if (fabItem.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut)
                {
                    if (string.IsNullOrWhiteSpace(fabItem.Description)
                        || string.IsNullOrWhiteSpace(fabItem.MaterialName)
                        || string.IsNullOrWhiteSpace(fabItem.EndPrep1)
                        || string.IsNullOrWhiteSpace(fabItem.EndPrep2))
                    {
                        dataValidationErrors.Add("Drawings with invalid data cannot be uploaded.");
                    }
                }
                else if (string.IsNullOrWhiteSpace(fabItem.Description) || string.IsNullOrWhiteSpace(fabItem.MaterialName))
                {
                    dataValidationErrors.Add("Drawings with invalid data cannot be uploaded.");
                }

                if (dataValidationErrors.Count > 0)
                {
                    TaskDialog.Show("Invalid Element Data", string.Join("\n", dataValidationErrors));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For each view, members the pool resolves go to _bimproElements. The rest are screened as
        /// missing items, compared by element id through a set.
        /// </summary>
        private void extractMemberElements(List<SpoolView> _spoolViewsToUpload)
        {
            foreach (var spoolView in _spoolViewsToUpload)
            {
                var bimproElementIds = (spoolView as SpoolView_Revit)?.GetAssembly().GetMemberIds();
                var member_bimproElements = extractMemberBIMProElements(bimproElementIds);

                _bimproElements.AddRange(member_bimproElements);

                var usedElementIds =
                    new HashSet<ElementId>(member_bimproElements
                        .Select(p => p.Element.Id)
                        .Distinct());

                _missingElements.AddRange(
                    extractMissingElements(bimproElementIds, usedElementIds));
            }
        }

        private List<BIMProElement_Revit> extractMemberBIMProElements(ICollection<ElementId> _assemblyMemberIds)
        {
            // Ids the pool cannot map to a Revit BIMPro element are dropped.
            var bimproElements =
                _assemblyMemberIds
                    .Select(p => _elementPool[p] as BIMProElement_Revit)
                    .Where(p => p != null)
                    .ToList();

            return bimproElements;
        }

        private List<FamilyInstance> extractMissingElements(ICollection<ElementId> _assemblyMemberIds, HashSet<ElementId> _usedMemberIds)
        {
            // Keeps unused members that are generic-model family instances of the family named
            // FabPro_MissingItem; every other leftover member is discarded.
            var missingItems =
                _assemblyMemberIds
                    .Where(p => !_usedMemberIds.Contains(p))
                    .Select(p => _doc.GetElement(p) as FamilyInstance)
                    .Where(p => p != null && p.Category != null 
                                && p.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_GenericModel
                                && p.Symbol.FamilyName == "FabPro_MissingItem")
                    .ToList();

            return missingItems;
        }


        /// <summary>
        /// Regenerates first so that values written in the caller's transaction are read back,
        /// through a factory that does not recalculate them. An object is invalid when its
        /// description, material or size is blank (cuts also need both end preps), or when its
        /// drawing name is not UTF-8 encodable. An object that fails only the name check ends up in
        /// both lists.
        /// </summary>
        internal void getInvalidFabProObjects(UIDocument uiDoc, List<ElementId> elementIds, out List<FabProObject> validObjects, out List<FabProObject> invalidObjects, out FabProObjectFactory validationFactory)
        {
            _doc.Regenerate();
            validationFactory = new FabProObjectFactory(_doc, new FabProObjectSettings() { UseCalculatedValues = false });
            var validationResults = new List<BIMProElement_Revit>();

            foreach (var elementId in elementIds)
            {
                // Ids the pool cannot map give null entries here, which OfType drops below.
                validationResults.Add(validationFactory.ElementPool[elementId] as BIMProElement_Revit);
            }

            // Takes the first solid fill pattern in the document, or null if there is none, and
            // passes it to every paint call.
            var solidFill = new FilteredElementCollector(_doc).OfClass(typeof(FillPatternElement))
                                                .Cast<FillPatternElement>()
                                                .FirstOrDefault(fpe => fpe.GetFillPattern().IsSolidFill);
            var colorRed = new Autodesk.Revit.DB.Color(255, 0, 0); //red
            var colorLightGrey = new Autodesk.Revit.DB.Color(192, 192, 192); //lightgrey
            var fabProObjects = validationFactory.ReadOrCreateFabProObjects<FabProObject_Revit>(validationResults.OfType<Elements.BIMProElement>().ToList());
            invalidObjects = new List<FabProObject>();
            validObjects = new List<FabProObject>();
            foreach (var fpObj in fabProObjects)
            {
                bool hasEmptyFields;

                if (fpObj.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut)
                {
                    hasEmptyFields = string.IsNullOrWhiteSpace(fpObj.Description)
                                || string.IsNullOrWhiteSpace(fpObj.MaterialName)
                                || string.IsNullOrWhiteSpace(fpObj.Size)
                                || string.IsNullOrWhiteSpace(fpObj.EndPrep1)
                                || string.IsNullOrWhiteSpace(fpObj.EndPrep2);
                }
                else
                {
                    hasEmptyFields = string.IsNullOrWhiteSpace(fpObj.Description)
                                || string.IsNullOrWhiteSpace(fpObj.MaterialName)
                                || string.IsNullOrWhiteSpace(fpObj.Size);

                }

                if (hasEmptyFields)
                { invalidObjects.Add(fpObj); }
                else
                {
                    validObjects.Add(fpObj);
                }

                if (!fpObj.DrawingName.IsUTF8Encodable(true) && !invalidObjects.Contains(fpObj))
                { invalidObjects.Add(fpObj); }
            }
            // Painting happens only when something is invalid. Valid items turn grey first and
            // invalid ones red after, so an item in both lists ends up red.
            if (invalidObjects.Count > 0)
            {
                // The paint is applied under temporary view properties when the view allows it,
                // and the caller disables that mode afterwards.
                if (invalidObjects.Count > 0 && uiDoc.ActiveView.CanEnableTemporaryViewPropertiesMode())
                {
                    uiDoc.ActiveView.EnableTemporaryViewPropertiesMode(uiDoc.ActiveView.Id);
                }

                foreach (var validObject in validObjects)
                {
                    var bimElement = validObject.BimProElement as BIMProElement_Revit;
                    DrawingUtils.PaintElement(solidFill, colorLightGrey, bimElement.Element.Id, uiDoc.ActiveView, _doc);
                }

                foreach (var invalidObject in invalidObjects)
                {
                    var bimElement = invalidObject.BimProElement as BIMProElement_Revit;
                    DrawingUtils.PaintElement(solidFill, colorRed, bimElement.Element.Id, uiDoc.ActiveView, _doc);
                }
              
            }
        }

        /// <summary>
        /// Gets new FabProObject - used to save to Revit
        /// </summary>
        /// <returns></returns>
        private static FabProObjectSettings getNewFabProObjectSettings(SpoolSheetSettings spoolSheetSettings)
        {
            // Used by runDataValidation, which writes parameters. The upload path uses the
            // existing-settings variant, which differs only in not using calculated values.
            return new FabProObjectSettings()
            {
                UseCalculatedValues = true,

                TreatNonBoughtOutCapsAsCuts = spoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,

                UseInterpretedEndPreps = spoolSheetSettings.UseInterpretedEndPreps
            };
        }

        private static FabProObjectSettings getExistingFabProObjectSettings(SpoolSheetSettings spoolSheetSettings)
        {
            return new FabProObjectSettings()
            {
                UseCalculatedValues = false,

                TreatNonBoughtOutCapsAsCuts = spoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,

                UseInterpretedEndPreps = spoolSheetSettings.UseInterpretedEndPreps
            };
        }

        internal static void PostForgeModel(int jobId, FabProObject fabProObject)
        {
            // Looks up the signed-in user by the token's user id, which is 0 when absent. Nothing
            // is posted unless both the user and the object exist; the cloud ids and file path
            // come from that one object.
            var user = User.GetOne(BradeLiaFabRestClient.Instance.Token.UserData.Id.GetValueOrDefault());
            if (fabProObject != null && user != null)
            {
                ForgeModel.PostOne(fabProObject.CloudModelGuid, fabProObject.CloudProjectGuid,
                    jobId, null, fabProObject.RevitFilePath, user.Id.Value, ForgeModel.GetUserPattern(user.UserName));
            }
        }

        private async Task StartResponsePipe(int jobId)
        {
            // Blocks until the reply arrives on the pipe, which is why it runs inside Task.Run.
            // The dispatcher call holds this pool thread until the update finishes on the captured
            // thread. A null reply updates nothing and shows no balloon.
            var _response = PipeHelper.Deserialize<BatchResponseMessage>();
            _dispatcher.Invoke(() =>
            {
                if (_response != null)
                {
                    if (_response.Drawings != null && _response.Drawings.Any())
                    {
                        assignSpoolViewIds(_response.Drawings.SelectMany(a => a.Results).ToList());
                    }

                    if (_response.FabProObjects != null && _response.FabProObjects.Any())
                    {
                        updateFabProObjects(_response.FabProObjects.SelectMany(a => a.Results).ToList());
                    }

                    // Failed maps to Failure; every other status, including unknown ones, is
                    // reported as Success. (The first commit also mapped a FailedOperation status
                    // to Error, but IxviDex's ResponseStatus has no such member.)
                    var status = _response.Status == ResponseStatus.Failed
                        ? BatchUploadStatus.Failure
                        : BatchUploadStatus.Success;

                    // The balloon links to the new-drawings page for this job. Relative resolution
                    // against FabUri keeps its last path segment only when that URI ends with a
                    // slash.
                    BalloonManager.ShowBalloon(
                        "Batch uploading is finished",
                        $"Batch uploading {status}",
                        new Uri(FabUri, $@"new-drawings?JobID={jobId}"));
                }
            });
        }

        /// <summary>
        /// If any process with the app's name exists, the first one found is left running and
        /// nothing new is started. Otherwise the exe is launched from the fixed folder, and a
        /// missing file throws an exception that Execute catches and logs.
        /// </summary>
        private static void initializeProcess()
        {
            var appInstances = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(WPF_APP_NAME));
            if (appInstances.Length != 0)
            {
                var wpfProcess = appInstances[0];
                wpfProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                return;
            }

            var externalProcess = new System.Diagnostics.Process
            {
                StartInfo = { FileName = GetBradeLiaDesktopPath() }
            };
            externalProcess.Start();
        }
        private static string GetBradeLiaDesktopPath()
        {
            return Path.Combine(DESKTOP_APP_PATH, WPF_APP_NAME);
        }

    }
}
