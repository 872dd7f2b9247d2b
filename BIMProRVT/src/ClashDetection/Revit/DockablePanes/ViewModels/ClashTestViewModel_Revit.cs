using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ClashDetection.Revit.DockablePanes.Models;
using ClashDetection.Revit.DockablePanes.Utils.Geometry;
using ClashDetection.Revit.Logs;
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using ClashDetection.UI.ViewModels;
using ClashDetection.UI.Views;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Utils;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Maths;
using BradeLia.Revit.Application;
using BradeLia.Revit.Extensions;

namespace ClashDetection.Revit.DockablePanes.ViewModels
{
    public class ClashTestViewModel_Revit : ClashTestViewModel
    {
        #region Private Members
        private const double GeometryGridStep = 4.0;
        private const double Epsilon = 1e-9;
        // Needed because DirectShape hangers consist of more than one short triangle
        private const double BarycentricTolerance = 1e-5;
        private const string InvalidUniqueId = "-1";
        static readonly Dictionary<BuiltInCategory, HashSet<string>> ignorableFamiliesMap = new Dictionary<BuiltInCategory, HashSet<string>>
        {
            { BuiltInCategory.OST_GenericModel, new HashSet<string> {  "FabPro_Attachment", "FabPro_Box", "FabPro_FieldPoint", 
                "FabPro_MissingItem", "FabPro_ReferencePoint", "FabPro_SpoolId", "Trmb_FieldPoints_MarkerGraphic_Hanger Point", "GTP" } },
            { BuiltInCategory.OST_Site, new HashSet<string> {  "m_FieldPoint", "m_BrateRio_Robotics_Point" } }
        };
        #endregion Private Members

        // Field for main source categories
        private readonly List<ClashCategoryModel> sourceCategories;
        private readonly List<ClashCategoryModel> targetCategories;

        // Field for combined filters
        private ElementMulticategoryFilter globalSourceFilter;
        private ElementMulticategoryFilter globalTargetFilter;

        // Maps to hold category type logic for faster lookups
        private Dictionary<BuiltInCategory, HashSet<ClashCategoryType>> sourceCategoryLogicMap;
        private Dictionary<BuiltInCategory, HashSet<ClashCategoryType>> targetCategoryLogicMap;

        public override ClashTestModel Model => this.StorageModel;

        /// <summary>
        /// Gets the Revit-specific storage data model containing all test data for persistence.
        /// </summary>
        public ClashTestStorageDataModel StorageModel =>
            new ClashTestStorageDataModel
            {
                Guid = this.Guid,
                IconSymbol = this.IconSymbol,
                Name = this.Name,
                Clashes = this.Clashes.Select(c => c.Model).ToList(),
                ElementsSource = this.ElementsSource,
                DocumentName = this.DocumentName,
                ViewName = this.ViewName,
                ModelUniqueIds = this.ModelUniqueIds.ToList(),
                SourceCategories = this.SourceCategories.ToList(),
                TargetCategories = this.TargetCategories.ToList(),
                ClashRulesDataModel = new ClashRulesDataModel
                {
                    CriticalSeverity = this.CriticalSeverity,
                    MinorSeverity = this.MinorSeverity
                }
            };

        public IEnumerable<ClashCategoryModel> SourceCategories => this.sourceCategories;
        public IEnumerable<ClashCategoryModel> TargetCategories => this.targetCategories;

        private Document Document { get; }
        public override event EventHandler TestRunned;

        private readonly HashSet<int> pendingModifiedIds = new HashSet<int>();
        private readonly HashSet<int> pendingDeletedIds = new HashSet<int>();

        public ClashTestViewModel_Revit(Document document, ClashTestStorageDataModel clashTestStorageDataModel)
            : base(clashTestStorageDataModel)
        {
            // A null category list from storage becomes an empty one, so the filters are still
            // built and RunClashTest returns early with no work.
            this.sourceCategories = clashTestStorageDataModel.SourceCategories ?? new List<ClashCategoryModel>();
            this.targetCategories = clashTestStorageDataModel.TargetCategories ?? new List<ClashCategoryModel>();

            this.PrepareCategoryFilters();

            clashTestStorageDataModel.Clashes?.ForEach(c => this.Clashes.Add(new ClashViewModel_Revit(document, c)));
            this.Document = document;
            this.DocumentName = GetDocumentName(document);
            UpdateFilterCollections();
        }

        /// <summary>
        /// Sets the element categories from UI ViewModels.
        /// </summary>
        /// <param name="sourceCategories">The selected source category view models.</param>
        /// <param name="targetCategories">The selected target category view models.</param>
        public override void SetElementCategories(IEnumerable<ClashElementCategoryViewModel> sourceCategories, IEnumerable<ClashElementCategoryViewModel> targetCategories)
        {
            // Only Revit category view models are kept. Other entries are dropped silently.
            this.sourceCategories.Clear();
            foreach (var category in sourceCategories)
            {
                if (category is ClashElementCategoryViewModel_Revit revitCategory)
                {
                    this.sourceCategories.Add(new ClashCategoryModel(revitCategory.Id, revitCategory.Name, revitCategory.CategoryType, revitCategory.RevitCategories));
                }
            }

            this.targetCategories.Clear();
            foreach (var category in targetCategories)
            {
                if (category is ClashElementCategoryViewModel_Revit revitCategory)
                {
                    this.targetCategories.Add(new ClashCategoryModel(revitCategory.Id, revitCategory.Name, revitCategory.CategoryType, revitCategory.RevitCategories));
                }
            }

            PrepareCategoryFilters();
        }

        public override async void RunClashTest(bool silent = false)
        {
            if (!RevitRunTime.IsAuthenticated)
                return;

            if (this.IsDataLoading)
                return;

            if (this.Document == null
                || !this.SourceCategories.Any()
                || !this.TargetCategories.Any()
                || !this.ModelUniqueIds.Any())
                return;

            #region Initialization and Logging

            // Earlier results are cleared before the checks run. An early Completed return with no
            // candidates therefore leaves an empty list, not stale clashes.
            this.Clashes.Clear();
            this.IsDataLoading = true;
            this.IsDataAlreadyLoaded = false;
            this.ShowWarning = false;
            this.CalculationStatusMessage = string.Empty;
            this.ViewName = string.Empty;
            this.CalculationStatus = ClashCalculationStatus.None;

            var showWarningMessage = false;

            // Initialize cancellation token only when we start calculation
            this.testTokenSource = new CancellationTokenSource();
            var token = this.testTokenSource.Token;

            var clashProcessTimer = Stopwatch.StartNew();

            // Logging metadata
            var clashTestInfo = new ClashTestInfo();
            var clashRuleInfo = new ClashRuleInfo
            {
                TestName = this.Name,
                CriticalSeverity = this.CriticalSeverity.DisplayValue,
                MinorSeverity = this.MinorSeverity.DisplayValue
            };

            try
            {
                var globalGeometryCache = new Dictionary<(string linkId, string elementId), ElementGeometry>();
                var potentialSourceCandidateInfos = new List<CandidateInfo>();
                var potentialTargetCandidateInfos = new List<CandidateInfo>();
                #endregion Initialization and Logging

                #region Collect categories
                foreach (var category in this.SourceCategories)
                {
                    clashRuleInfo.SourceCategories.Add(category.Name);
                }

                foreach (var category in this.TargetCategories)
                {
                    clashRuleInfo.TargetCategories.Add(category.Name);
                }

                // Targeted Documents
                var documents = GetDocuments(this.Document, this.ModelUniqueIds, token);
                foreach (var (linkedDocument, _, _) in documents)
                {
                    clashRuleInfo.IncludedModelNames.Add(linkedDocument.Title);
                }
                #endregion Collect categories

                // Clash Rule Log
                using (new ResultTracker(new LogClashRuleEventHandler($"Run Clash Test: {this.Name}", this.Document.Title, this.Document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, clashRuleInfo, "Clash Detection")))
                {
                    Log.Instance.Info($"Run clash test: {this.Name}");
                }

                #region Source / Target Object Candidate collection process phase 1 - Bounding Box Collecting and Testing

                // Collect all geometry
                foreach (var (doc, linkInstance, transform) in documents)
                {
                    token.ThrowIfCancellationRequested();

                    // if element is a part of source, it can't be a part of a target
                    var sourceHangerMepIds = new HashSet<string>();

                    // 1. Collect from the first FAMILY
                    var sourceElements = this.GetClashElements(doc, linkInstance, this.globalSourceFilter);
                    foreach (var element in sourceElements)
                    {
                        token.ThrowIfCancellationRequested();
                        // Check if it's a source element (excluding)
                        if (!this.CheckElementCategory(element, this.sourceCategoryLogicMap)
                            || this.IsIgnorableElement(doc, element)
                            || !TryGetGlobalBoundingBox(element, transform, out var sourceBBox))
                            continue;

                        // Create candidate info
                        potentialSourceCandidateInfos.Add(new CandidateInfo(element, linkInstance, transform, sourceBBox));

                        // Collect duplicates of 2nd family type, which is nested inside the 1st family (like DirectShape)
                        if (element is DirectShape directShape && IsDirectShapeHanger(directShape))
                        {
                            var hangerProperties = directShape.GetHangerProperties();
                            var nestedElementIds = hangerProperties?.MepIds;
                            if (nestedElementIds != null)
                            {
                                foreach (var mepId in nestedElementIds)
                                {
                                    sourceHangerMepIds.Add(mepId);
                                }
                            }
                        }
                    }

                    // 2. Collect from the second FAMILY
                    var targetElements = this.GetClashElements(doc, linkInstance, this.globalTargetFilter);
                    foreach (var element in targetElements)
                    {
                        token.ThrowIfCancellationRequested();
                        // Check if source object has the same element 
                        // Check if it's a target element (excluding)
                        if (sourceHangerMepIds.Contains(element.UniqueId)
                            || !this.CheckElementCategory(element, this.targetCategoryLogicMap)
                            || this.IsIgnorableElement(doc, element)
                            || !TryGetGlobalBoundingBox(element, transform, out var targetBBox))
                            continue;

                        potentialTargetCandidateInfos.Add(new CandidateInfo(element, linkInstance, transform, targetBBox));
                    }
                }

                // Early exit if no candidate found
                if (potentialSourceCandidateInfos.Count == 0 || potentialTargetCandidateInfos.Count == 0)
                {
                    this.CalculationStatus = ClashCalculationStatus.Completed;
                    return;
                }

                var candidatePairs = await Task.Run(() =>
                {
                    // Bounding box limitation range which shouldn't be less than e.g., Clash Critical Severity or min execution tolerance in geometry calculation (16')
                    var tolerance = this.CriticalSeverity.Value * 1.2; // need 1.2x for floating-point edge clashes while snapped to critical value, otherwise slower
                    var targetCandidates = new ConcurrentBag<(CandidateInfo sourceCandidate, CandidateInfo targetCandidate)>();
                    Parallel.ForEach(potentialSourceCandidateInfos, new ParallelOptions { CancellationToken = token }, sourceCandidate =>
                    {
                        foreach (var targetCandidate in potentialTargetCandidateInfos)
                        {
                            // Prevent same element, even different link name (should be there in case of 2 model works)
                            if (sourceCandidate.ElementInfo.UniqueId == targetCandidate.ElementInfo.UniqueId
                                && sourceCandidate.RevitLinkInfo.UniqueId == targetCandidate.RevitLinkInfo.UniqueId)
                                continue;

                            // Test bounding box limit to eliminate candidates
                            if (sourceCandidate.BoundingBox.Intersects(targetCandidate.BoundingBox, tolerance))
                            {
                                targetCandidates.Add((sourceCandidate, targetCandidate));
                            }
                        }
                    });
                    return targetCandidates;
                }, token);

                // No candidate found
                if (candidatePairs.IsEmpty)
                {
                    this.CalculationStatus = ClashCalculationStatus.Completed;
                    return;
                }
                #endregion Source / Target Object Candidate collection process phase 1 - Bounding Box Collecting and Testing

                #region Geometry calculation caching process

                // Cache Triangulated geometry data for filtered candidates only
                foreach (var (sourceCandidate, targetCandidate) in candidatePairs)
                {
                    token.ThrowIfCancellationRequested();

                    // Use cache key to avoid duplicate processing
                    var sourceKey = (sourceCandidate.RevitLinkInfo.UniqueId, sourceCandidate.ElementInfo.UniqueId);
                    // Each element is triangulated once per run, however many pairs it appears in.
                    // Failed results are not cached, so a null result is retried each time that
                    // element appears again.
                    if (!globalGeometryCache.TryGetValue(sourceKey, out var sourceGeometry))
                    {
                        sourceGeometry = ProcessElementGeometry(sourceCandidate.ElementInfo, sourceCandidate.RevitLinkInfo, sourceCandidate.Transform, token);
                        if (sourceGeometry != null)
                            globalGeometryCache[sourceKey] = sourceGeometry;
                    }

                    var targetKey = (targetCandidate.RevitLinkInfo.UniqueId, targetCandidate.ElementInfo.UniqueId);
                    if (!globalGeometryCache.TryGetValue(targetKey, out var targetGeometry))
                    {
                        targetGeometry = ProcessElementGeometry(targetCandidate.ElementInfo, targetCandidate.RevitLinkInfo, targetCandidate.Transform, token);
                        if (targetGeometry != null)
                            globalGeometryCache[targetKey] = targetGeometry;
                    }
                }
                #endregion Geometry calculation caching process

                #region Analysis caching process

                var clashResults = await Task.Run(() =>
                {
                    var analysisObjectsCache = new ConcurrentDictionary<(string, string), AnalysisObject>();
                    // GeometryGridStep is compared as a squared edge length. With a step of 4.0
                    // the limit is 16, so a triangle with any edge longer than 4 is split.
                    var limitSq = GeometryGridStep * GeometryGridStep;

                    Parallel.ForEach(globalGeometryCache.Values, new ParallelOptions { CancellationToken = token }, elementGeometry =>
                    {
                        // Elements with no triangles never reach analysisObjectsCache, so any pair
                        // that uses them is silently skipped in the distance pass.
                        if (!elementGeometry.Triangles.Any())
                            return;

                        var subdivisionList = new List<Triangle3d>();
                        foreach (var triangle in elementGeometry.Triangles)
                        {
                            SubdivideAndAdd(triangle.P1, triangle.P2, triangle.P3, limitSq, subdivisionList);
                        }

                        if (subdivisionList.Count > 0)
                        {
                            var bvhTree = BvhNode3d.BuildTree(subdivisionList);
                            var analysisObject = new AnalysisObject(elementGeometry.ElementInfo, elementGeometry.RevitLinkInfo, bvhTree);
                            var key = (elementGeometry.RevitLinkInfo.UniqueId, elementGeometry.ElementInfo.UniqueId);
                            analysisObjectsCache.TryAdd(key, analysisObject);
                        }
                    });

                    var calculationClashResults = new ConcurrentBag<ClashResultDetailed>();
                    Parallel.ForEach(candidatePairs, new ParallelOptions { CancellationToken = token }, pairToCheck =>
                    {
                        // Use cache key to avoid duplicate processing
                        var sourceKey = (pairToCheck.sourceCandidate.RevitLinkInfo.UniqueId, pairToCheck.sourceCandidate.ElementInfo.UniqueId);
                        var targetKey = (pairToCheck.targetCandidate.RevitLinkInfo.UniqueId, pairToCheck.targetCandidate.ElementInfo.UniqueId);
                        // The pair is tested only when both elements produced geometry.
                        // ProcessElementGeometry returns null on invalid elements, on empty meshes
                        // and on any exception.
                        if (analysisObjectsCache.TryGetValue(sourceKey, out var sourceAnalysis) && analysisObjectsCache.TryGetValue(targetKey, out var targetAnalysis))
                        {
                            if (sourceAnalysis.ElementInfo.UniqueId != targetAnalysis.ElementInfo.UniqueId
                                || sourceAnalysis.RevitLinkInfo.UniqueId != targetAnalysis.RevitLinkInfo.UniqueId)
                            {
                                // BVH Tree Distance Analysis
                                var currentResult = DistanceResult.MaxValue;
                                // The search is limited by the critical severity, so a pair
                                // farther apart than that keeps DistanceResult.MaxValue and fails
                                // the check below.
                                CalculateMinDistanceBvh(sourceAnalysis.BvhTree, targetAnalysis.BvhTree, this.CriticalSeverity.Value, token, ref currentResult);
                                if (currentResult.Distance <= this.CriticalSeverity.Value)
                                {
                                    calculationClashResults.Add(new ClashResultDetailed(sourceAnalysis.ElementInfo, sourceAnalysis.RevitLinkInfo, currentResult.PointOnSource, targetAnalysis.ElementInfo, targetAnalysis.RevitLinkInfo, currentResult.PointOnTarget, currentResult.Distance));
                                }
                            }
                        }
                    });

                    return calculationClashResults;
                }, token);

                if (clashResults.IsEmpty)
                {
                    this.CalculationStatus = ClashCalculationStatus.Completed;
                    return;
                }
                #endregion Analysis caching process

                #region Finalizes and Prepare Clash Result

                // Prepare cache for quick lookup
                var uniqueClashViewModels = new HashSet<ClashViewModel_Revit>();
                var elementCache = new Dictionary<(string linkId, string elementId), ElementCacheData>();
                foreach (var clashResult in clashResults)
                {
                    token.ThrowIfCancellationRequested();

                    // Determine Status
                    var status = ClashSeverity.Minor;

                    // An exact 0 only comes from a detected triangle intersection or from the
                    // Epsilon snap in CalculateMinDistanceBvh. Any other distance within the
                    // critical limit is a Warning when it is at or below the minor value, and
                    // Minor otherwise.
                    if (clashResult.Distance == 0)
                        status = ClashSeverity.Critical;
                    else if (clashResult.Distance <= this.MinorSeverity.Value)
                        status = ClashSeverity.Warning;
                    clashTestInfo.AddInfo(status);

                    // Lookup
                    var sourceCacheData = GetOrCreateCacheData(elementCache, clashResult.SourceElementInfo, clashResult.SourceRevitLinkInfo, true);
                    var targetCacheData = GetOrCreateCacheData(elementCache, clashResult.TargetElementInfo, clashResult.TargetRevitLinkInfo, false);

                    var sourceClashElementVM =  new ClashElementViewModel_Revit(sourceCacheData.Name, sourceCacheData.Type, clashResult.SourceElementInfo, clashResult.SourceRevitLinkInfo);
                    var targetClashElementVM = new ClashElementViewModel_Revit(targetCacheData.Name, targetCacheData.Type, clashResult.TargetElementInfo, clashResult.TargetRevitLinkInfo);
                    // A HashSet removes duplicates only as far as ClashViewModel_Revit equality
                    // allows.
                    uniqueClashViewModels.Add(new ClashViewModel_Revit(sourceClashElementVM, targetClashElementVM, sourceCacheData.Level, sourceCacheData.Location, clashResult.Distance, status));
                }

                // Add ordered results
                foreach (var clash in uniqueClashViewModels.OrderBy(c => c.ItemDetails.Name))
                {
                    this.Clashes.Add(clash);
                }

                // Apply pending changes
                if(pendingDeletedIds.Count>0 || pendingModifiedIds.Count>0)
                {
                    foreach (var clashVM in this.Clashes)
                    {
                        showWarningMessage |= ApplyPendingStatus(clashVM.ItemDetails);
                        showWarningMessage |= ApplyPendingStatus(clashVM.ClashInformation);
                    }
                }
                // The pending ids are cleared after every completed or early-return run, even when
                // no clash used them. A cancelled or failed run keeps them for the next run.
                pendingDeletedIds.Clear();
                pendingModifiedIds.Clear();

                this.CalculationStatus = ClashCalculationStatus.Completed;
            }
            catch (OperationCanceledException)
            {
                // A cancelled run drops its partial results. The pending change ids are not
                // cleared on this path.
                this.CalculationStatus = ClashCalculationStatus.Canceled;

                // Make sure we clear any partial results
                this.Clashes.Clear();
            }
            catch (Exception ex)
            {
                this.CalculationStatus = ClashCalculationStatus.Failed;

                clashTestInfo.Error = ex.Message;
                Log.Instance.Warn(ex, "Clash calculation is failed.");

                // Clear partial results on error
                this.Clashes.Clear();
            }
            finally
            {
                UpdateFilterCollections();
                this.IsDataLoading = false;
                this.IsDataAlreadyLoaded = true;

                this.testTokenSource?.Dispose();
                this.testTokenSource = null;

                clashProcessTimer.Stop();
                string msgLogStatus = string.Empty;
                switch (this.CalculationStatus)
                {
                    case ClashCalculationStatus.Canceled:
                        this.CalculationStatusMessage = "Calculation is canceled.";
                        Log.Instance.Info($"Clash calculation is canceled.");
                        msgLogStatus = $"Clash Test Canceled: {this.Name}";
                        break;
                    case ClashCalculationStatus.Failed:
                        this.CalculationStatusMessage = "Calculation is failed.";
                        msgLogStatus = $"Clash Test Failed: {this.Name}";
                        break;
                    default:
                        var duration = clashProcessTimer.Elapsed.ToString(@"mm\:ss");
                        this.CalculationStatusMessage = $"Calculation is finished. Total time: {duration}";

                        // The view name is recorded only for a run that was not cancelled or
                        // failed, including the early Completed exits.
                        this.ViewName = GetViewName(this.Document.ActiveView);
                        this.ShowWarning = showWarningMessage;

                        Log.Instance.Info($"Clash calculation is finished. Total time: {duration}");
                        msgLogStatus = $"Clash Test Completed: {this.Name}";
                        clashTestInfo.TotalTime = clashProcessTimer.Elapsed.ToString(@"mm\:ss\.fff");
                        break;

                }

                // Log Clash Test Result
                clashTestInfo.Status = this.CalculationStatus.ToString();
                using (new ResultTracker(new LogClashTestEventHandler(msgLogStatus, this.Document.Title, this.Document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, clashRuleInfo, clashTestInfo, "Clash Detection")))
                {
                }

                // With silent set, the run still updates state and logs but raises no TestRunned
                // event.
                if (!silent)
                    TestRunned?.Invoke(this, EventArgs.Empty);

                #endregion Finalizes and Prepare Clash Result
            }
        }

        public override void CancelClashTest()
        {
            // Only handle cancel if we actually have an active test running
            if (!this.IsDataLoading)
            {
                return;
            }
            this.testTokenSource?.Cancel();
        }

        /// <summary>
        /// Adds pending element IDs to be marked with status after the next test run.
        /// </summary>
        /// <param name="deletedIds">Element IDs to mark as <see cref="ClashElementStatus.Deleted"/>.</param>
        /// <param name="modifiedIds">Element IDs to mark as <see cref="ClashElementStatus.Modified"/>.</param>
        /// <remarks>This pending ID status will be applied after the next test run (execution).</remarks>
        public void AddPendingChanges(IEnumerable<int> deletedIds, IEnumerable<int> modifiedIds)
        {
            // A deleted id removes any pending Modified entry for the same id, and a later
            // modified id is ignored while it is pending as deleted. An element is therefore never
            // pending in both sets.
            foreach (var id in deletedIds)
            {
                pendingDeletedIds.Add(id);
                pendingModifiedIds.Remove(id);
            }

            foreach (var id in modifiedIds)
            {
                if (!pendingDeletedIds.Contains(id))
                    pendingModifiedIds.Add(id);
            }
        }

        private bool ApplyPendingStatus(ClashElementViewModel elementModel)
        {
            if (elementModel is not ClashElementViewModel_Revit revitElementModel)
                return false;

            // The && is evaluated before ||. A host-model element matches on its own id, while any
            // element that comes from a link matches when the whole link instance id is pending.
            // Deleted is checked first and so takes priority over Modified.
            if (revitElementModel.LinkInstanceId == ElementInfoModel.InvalidId && pendingDeletedIds.Contains(revitElementModel.Id) || pendingDeletedIds.Contains(revitElementModel.LinkInstanceId))
            {
                elementModel.Status = ClashElementStatus.Deleted;
                return true;
            }
            if (revitElementModel.LinkInstanceId == ElementInfoModel.InvalidId && pendingModifiedIds.Contains(revitElementModel.Id) || pendingModifiedIds.Contains(revitElementModel.LinkInstanceId))
            {
                elementModel.Status = ClashElementStatus.Modified;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Edits the clash test by showing a dialog to modify the test parameters.
        /// </summary>
        protected override void EditClashTest()
        {
            if (!RevitRunTime.IsAuthenticated)
                return;

            if (this.IsDataLoading)
                return;

            var newClashTestViewModel = new NewClashTestViewModel_Revit(this.Document, this.IconSymbol, this.Name, this.SourceCategories.Select(c => c.Id), this.TargetCategories.Select(c => c.Id), this.CriticalSeverity, this.MinorSeverity, this.ModelUniqueIds)
            {
            };

            var dialog = new NewClashTestView(newClashTestViewModel);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                using (new ResultTracker(new LogClashRuleEventHandler($"Edit Clash Test: {this.Name}", this.Document.Title, this.Document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, newClashTestViewModel, "Clash Detection")))
                {
                    this.IconSymbol = newClashTestViewModel.IconSymbol;
                    this.Name = newClashTestViewModel.Name;
                    this.CriticalSeverity = newClashTestViewModel.CriticalSeverity.Clone();
                    this.MinorSeverity = newClashTestViewModel.MinorSeverity.Clone();
                    this.SetElementCategories(newClashTestViewModel.SelectedSourceCategories, newClashTestViewModel.SelectedTargetCategories);
                    this.SetRevitModels(newClashTestViewModel.SelectedRevitModels);

                    Log.Instance.Info($"Edit a clash test: {this.Name}");
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Prepares the multi-category filters that will contain all potential categories
        /// </summary>
        private void PrepareCategoryFilters()
        {
            this.globalSourceFilter = CreateMultiCategoryFilter(this.SourceCategories);
            this.globalTargetFilter = CreateMultiCategoryFilter(this.TargetCategories);

            // Create category logic maps for faster lookups
            this.sourceCategoryLogicMap = CreateCategoryLogicMap(this.SourceCategories);
            this.targetCategoryLogicMap = CreateCategoryLogicMap(this.TargetCategories);
        }

        /// <summary>
        /// Gets the documents to analyze: active document and linked documents
        /// </summary>
        private IEnumerable<(Document Document, RevitLinkInstance LinkInstance, Transform Transform)> GetDocuments(Document activeDocument, IList<string> allowedIds, CancellationToken token)
        {
            var documents = new List<(Document doc, RevitLinkInstance linkInstance, Transform transform)>();

            // Add the active document
            if (allowedIds.Contains(activeDocument.ProjectInformation.UniqueId))
            {
                // The host gets the identity transform, so its coordinates are used as they are.
                // Linked elements are moved into host coordinates with the link's total transform.
                documents.Add((activeDocument, null, Transform.Identity));
            }

            // Add linked documents
            var linkInstances = new FilteredElementCollector(activeDocument).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>();
            foreach (var linkInstance in linkInstances)
            {
                token.ThrowIfCancellationRequested();

                if (linkInstance.IsValidObject && allowedIds.Contains(linkInstance.UniqueId))
                {
                    var linkedDoc = linkInstance.GetLinkDocument();
                    if (linkedDoc != null && linkedDoc.IsValidObject)
                    {
                        documents.Add((linkedDoc, linkInstance, linkInstance.GetTotalTransform()));
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// Creates a multi-category filter based on the provided category models
        /// </summary>
        private ElementMulticategoryFilter CreateMultiCategoryFilter(IEnumerable<ClashCategoryModel> categoryModels)
        {
            var allBuiltInCategories = categoryModels
                .SelectMany(c => c.RevitCategories)
                .ToList();

            return new ElementMulticategoryFilter(allBuiltInCategories);
        }

        /// <summary>
        /// Creates a map that stores logic for each built-in category
        /// </summary>
        private Dictionary<BuiltInCategory, HashSet<ClashCategoryType>> CreateCategoryLogicMap(IEnumerable<ClashCategoryModel> categoryModels)
        {
            var map = new Dictionary<BuiltInCategory, HashSet<ClashCategoryType>>();

            foreach (var categoryModel in categoryModels)
            {
                foreach (var builtInCategory in categoryModel.RevitCategories)
                {
                    if (!map.ContainsKey(builtInCategory))
                    {
                        map[builtInCategory] = new HashSet<ClashCategoryType>();
                    }

                    map[builtInCategory].Add(categoryModel.CategoryType);
                }
            }

            return map;
        }

        /// <summary>
        /// Gets all clash elements based on currentily selected filtering options
        /// </summary>
        private IEnumerable<Element> GetClashElements(Document document, RevitLinkInstance linkInstance, ElementMulticategoryFilter categoryFilter)
        {
            if (document == null || categoryFilter == null)
                return Enumerable.Empty<Element>();

            IList<Element> clashElements;
            // Selected reads the selection of each document passed in, linked documents included.
            // ActiveView reads the host's active view; a linked document has none of its own, so
            // its elements are those the host's active view shows of the link.
            if (this.ElementsSource == ClashElementsSource.Selected)
            {
                var uiDoc = new UIDocument(document);
                var selectedIds = uiDoc.Selection.GetElementIds();
                if (selectedIds.Count == 0)
                    return Enumerable.Empty<Element>();

                clashElements = new FilteredElementCollector(document, selectedIds)
                    .WherePasses(categoryFilter)
                    .WhereElementIsNotElementType()
                    .ToElements();
            }
            else if (this.ElementsSource == ClashElementsSource.ActiveView)
            {
                clashElements = (linkInstance == null ? new FilteredElementCollector(document, document.ActiveView.Id) : new FilteredElementCollector(this.Document, this.Document.ActiveView.Id, linkInstance.Id))
                    .WherePasses(categoryFilter)
                    .WhereElementIsNotElementType()
                    .ToElements();
            }
            else
            {
                clashElements = new FilteredElementCollector(document)
                    .WherePasses(categoryFilter)
                    .WhereElementIsNotElementType()
                    .ToElements();
            }

            return clashElements ?? Enumerable.Empty<Element>();
        }

        /// <summary>
        /// Checks if the element's category applies the logic rules.
        /// </summary>
        private bool CheckElementCategory(Element element, Dictionary<BuiltInCategory, HashSet<ClashCategoryType>> logicMap)
        {
            if (element == null || !element.IsValidObject)
                return false;

            // Only categories named in the logic map pass. A category passes when any of its logic
            // types accepts the element, so listing both Standard and DirectShapeHanger lets every
            // element of that category through.
            if (element?.Category == null
                || logicMap == null
                || !logicMap.TryGetValue(element.Category.BuiltInCategory, out var categoryLogicTypes))
                return false;

            // Check logic types
            foreach (var logicType in categoryLogicTypes)
            {
                var isCorrect = false;
                switch (logicType)
                {
                    case ClashCategoryType.Assembly:
                        isCorrect = !IsDirectShapeHanger(element);
                        break;
                    case ClashCategoryType.DirectShapeHanger:
                        isCorrect = IsDirectShapeHanger(element);
                        break;
                    // Any other logic type accepts every element of the category.
                    default: // For future cases
                        isCorrect = true;
                        break;
                }

                // It passes if any of the logics applies
                if (isCorrect)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Checks if the element is a DirectShape HANGER
        /// </summary>
        private bool IsDirectShapeHanger(Element element)
        {
            if (element is DirectShape directShape)
            {
                return IsDirectShapeHanger(directShape);
            }
            return false;
        }

        /// <summary>
        /// Checks if the element is a DirectShape HANGER
        /// </summary>
        private bool IsDirectShapeHanger(DirectShape directShape)
        {
            if (directShape is not null)
            {
                // Only these four MEP categories can count as hangers. A DirectShape in any other
                // category is never treated as one, whatever IsHanger would return.
                var category = directShape.Category.BuiltInCategory;

                if (category == BuiltInCategory.OST_PipeAccessory
                    || category == BuiltInCategory.OST_DuctAccessory
                    || category == BuiltInCategory.OST_ConduitFitting
                    || category == BuiltInCategory.OST_CableTrayFitting)
                {
                    return directShape.IsHanger();
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the specified element is considered ignorable based on its category and family name.
        /// </summary>
        /// <param name="document">The document containing the element to check.</param>
        /// <param name="element">The element to evaluate.</param>
        /// <returns>True if the element is ignorable; otherwise, false.</returns>
        private bool IsIgnorableElement(Document document, Element element)
        {
            if (element == null || !element.IsValidObject)
                return false;

            if (element?.Category == null)
                return false;

            // Elements are ignored by family name only within the category they are listed under.
            // A family of the same name in another category is still tested.
            if (ignorableFamiliesMap.TryGetValue(element.Category.BuiltInCategory, out var ignorableFamilies))
            {
                var elementType = document.GetElement(element.GetTypeId()) as ElementType;
                var familyName = elementType?.FamilyName;
                if (!string.IsNullOrEmpty(familyName) && ignorableFamilies.Contains(familyName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets bounding box directly from Element bounding box with transform without making it Geometry or Triangle since it's too slow.
        /// </summary>
        private bool TryGetGlobalBoundingBox(Element element, Transform transform, out BoundingBox3d resultBoundingBox)
        {
            resultBoundingBox = default;

            if (element == null || !element.IsValidObject)
                return false;

            var bbox = element.get_BoundingBox(null);
            if (bbox == null)
                return false;

            // All eight corners are transformed, so the box of an element in a rotated link still
            // holds the whole element.
            var transformedBox = bbox.TransformBoundingBox(transform);

            resultBoundingBox = new BoundingBox3d(new Point3d(transformedBox.Min.X, transformedBox.Min.Y, transformedBox.Min.Z), new Point3d(transformedBox.Max.X, transformedBox.Max.Y, transformedBox.Max.Z));
            return true;
        }

        /// <summary>
        /// Processes and caches basic element information
        /// </summary>
        private ElementGeometry ProcessElementGeometry(ElementInfoModel elementInfo, ElementInfoModel revitLinkInfo, Transform transform, CancellationToken token)
        {
            if (elementInfo == null || elementInfo.Element == null || !elementInfo.Element.IsValidObject)
                return null;

            try
            {
                var allTriangles = new List<Triangle3d>();

                // Geometry calculation code
                var geometryObjects = this.ExtractGeometryObjects(elementInfo.Element, computeReferences: true, Autodesk.Revit.DB.ViewDetailLevel.Medium);
                foreach (var geometryObject in geometryObjects)
                {
                    token.ThrowIfCancellationRequested();

                    // Solids with zero volume or no faces are skipped.
                    if (geometryObject is Solid solid && solid.Volume > 0 && !solid.Faces.IsEmpty)
                    {
                        AddSolidTriangles(solid, transform, allTriangles, token);
                    }
                    else if (geometryObject is Mesh mesh)
                    {
                        AddMeshTriangles(mesh, transform, allTriangles, token, false);
                    }
                }

                if (allTriangles.Count == 0)
                    return null;

                // Final validation - double check element is still valid
                if (!elementInfo.Element.IsValidObject)
                    return null;

                return new ElementGeometry(elementInfo, revitLinkInfo, allTriangles);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Extract Geometry Object from Element including smaller the LOD value more detailed and definitely more time
        /// </summary>
        private IEnumerable<GeometryObject> ExtractGeometryObjects(Element element, bool computeReferences = false, ViewDetailLevel detailLevel = ViewDetailLevel.Fine)
        {
            var list = new List<GeometryObject>();

            if (element != null)
            {
                var geometryElement = GeometryUtils.ExtractGeometry(element, computeReferences, detailLevel);
                if (geometryElement != null)
                {
                    foreach (var geomObject in geometryElement)
                    {
                        if (geomObject is Solid || geomObject is Mesh)
                        {
                            list.Add(geomObject);
                        }
                        else if (geomObject is GeometryInstance geometryInstance)
                        {
                            list.AddRange(ExtractGeometryObjects(geometryInstance));
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Extract Geometry Object from GeometryInstance object
        /// </summary>
        private IEnumerable<GeometryObject> ExtractGeometryObjects(GeometryInstance inputGeometryInstance)
        {
            var list = new List<GeometryObject>();

            if (inputGeometryInstance != null)
            {
                foreach (var geomObject in inputGeometryInstance.GetInstanceGeometry())
                {
                    if (geomObject is Solid || geomObject is Mesh)
                    {
                        list.Add(geomObject);
                    }
                    else if (geomObject is GeometryInstance geometryInstance)
                    {
                        list.AddRange(ExtractGeometryObjects(geometryInstance));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Add all triangles for the Solid
        /// </summary>
        private void AddSolidTriangles(Solid solid, Transform transform, List<Triangle3d> triangles, CancellationToken token)
        {
            foreach (Face face in solid.Faces)
            {
                token.ThrowIfCancellationRequested();

                var mesh = face.Triangulate();
                if (mesh != null)
                {
                    var invertNormal = !face.OrientationMatchesSurfaceOrientation;
                    AddMeshTriangles(mesh, transform, triangles, token, invertNormal);
                }
            }
        }

        /// <summary>
        /// Add all triangles for the Mesh
        /// </summary>
        private void AddMeshTriangles(Mesh mesh, Transform transform, List<Triangle3d> triangles, CancellationToken token, bool invertNormal = false)
        {
            var triangleCount = mesh.NumTriangles;
            for (int i = 0; i < triangleCount; i++)
            {
                token.ThrowIfCancellationRequested();

                var triangle = mesh.get_Triangle(i);
                if (triangle == null)
                    continue;

                var p1 = Point3d.FromXYZ(transform.OfPoint(triangle.get_Vertex(0)));
                var p2 = Point3d.FromXYZ(transform.OfPoint(triangle.get_Vertex(1)));
                var p3 = Point3d.FromXYZ(transform.OfPoint(triangle.get_Vertex(2)));

                // The invertNormal argument is not passed on here, so every triangle is stored
                // with false.
                triangles.Add(new Triangle3d(p1, p2, p3, false));
            }
        }

        /// <summary>
        /// Subdivides triangle until a certain grid size is reached.
        /// </summary>
        private void SubdivideAndAdd(Point3d p1, Point3d p2, Point3d p3, double limit, List<Triangle3d> list, bool invertNormal = false)
        {
            // Each oversized triangle is split at its edge midpoints into four, and the recursion
            // ends once every edge squared is within the limit plus 1e-6. Because each split
            // halves the edges, a triangle with a 16 foot edge ends as triangles with 4 foot edges
            // after two levels, which is 16 pieces.
            if (ScalarMath.IsGreaterThan(p1.DistanceToSquared(p2), limit, 1e-6) ||
                ScalarMath.IsGreaterThan(p2.DistanceToSquared(p3), limit, 1e-6) ||
                ScalarMath.IsGreaterThan(p3.DistanceToSquared(p1), limit, 1e-6))
            {
                var mid1 = (p1 + p2) / 2.0;
                var mid2 = (p2 + p3) / 2.0;
                var mid3 = (p3 + p1) / 2.0;

                SubdivideAndAdd(p1, mid1, mid3, limit, list, invertNormal);
                SubdivideAndAdd(mid1, p2, mid2, limit, list, invertNormal);
                SubdivideAndAdd(mid2, p3, mid3, limit, list, invertNormal);
                SubdivideAndAdd(mid1, mid2, mid3, limit, list, invertNormal);
            }
            else
            {
                list.Add(new Triangle3d(p1, p2, p3, invertNormal));
            }
        }

        /// <summary>
        /// Recursively traverses the BVH trees to find the minimum distance between any two triangles.
        /// </summary>
        private void CalculateMinDistanceBvh(BvhNode3d nodeFromSource, BvhNode3d nodeFromTarget, double tolerance, CancellationToken token, ref DistanceResult currentBestResult)
        {
            if (nodeFromSource == null || nodeFromTarget == null)
                return;

            // The pruning distance shrinks to the best distance found so far, capped at the clash
            // tolerance. Once a pair is closer than the tolerance, only node pairs that could beat
            // it are visited. For example, with tolerance 0.1 and a best of 0.04, boxes more than
            // 0.04 apart are skipped.
            var currentLimit = currentBestResult.Distance < tolerance ? currentBestResult.Distance : tolerance;
            if (!nodeFromSource.BoundingBox.Intersects(nodeFromTarget.BoundingBox, currentLimit))
                return;

            token.ThrowIfCancellationRequested();

            if (nodeFromSource.IsLeaf && nodeFromTarget.IsLeaf)
            {
                foreach (var triangleFromSource in nodeFromSource.Triangles)
                {
                    var currentSourceTriangle = triangleFromSource;
                    token.ThrowIfCancellationRequested();

                    foreach (var triangleFromTarget in nodeFromTarget.Triangles)
                    {
                        var finalLimit = currentBestResult.Distance < tolerance ? currentBestResult.Distance : tolerance;
                        if (currentSourceTriangle.BoundingBox.Intersects(triangleFromTarget.BoundingBox, finalLimit))
                        {
                            var result = GetTriangleToTriangleDistance(currentSourceTriangle, triangleFromTarget);
                            if (result.Distance < currentBestResult.Distance)
                            {
                                currentBestResult = result;
                            }

                            // A distance at or below Epsilon counts as touching. It is snapped to
                            // exactly 0 so the severity grading in RunClashTest can test Distance
                            // == 0 and mark the clash Critical. The search then stops, because
                            // nothing can be closer.
                            if (currentBestResult.Distance <= Epsilon)
                            {
                                currentBestResult.Distance = 0;
                                return;
                            }
                        }
                    }
                }
            }
            else if (nodeFromSource.IsLeaf)
            {
                CalculateMinDistanceBvh(nodeFromSource, nodeFromTarget.Left, tolerance, token, ref currentBestResult);
                // Every early return after a recursive call passes the zero result up, so the
                // whole traversal unwinds as soon as any triangle pair touches.
                if (currentBestResult.Distance <= Epsilon)
                {
                    currentBestResult.Distance = 0;
                    return;
                }
                CalculateMinDistanceBvh(nodeFromSource, nodeFromTarget.Right, tolerance, token, ref currentBestResult);
            }
            else if (nodeFromTarget.IsLeaf)
            {
                CalculateMinDistanceBvh(nodeFromSource.Left, nodeFromTarget, tolerance, token, ref currentBestResult);
                if (currentBestResult.Distance <= Epsilon)
                {
                    currentBestResult.Distance = 0;
                    return;
                }
                CalculateMinDistanceBvh(nodeFromSource.Right, nodeFromTarget, tolerance, token, ref currentBestResult);
            }
            else
            {
                // The node with the larger box volume is split first. This keeps the two boxes
                // being compared of similar size, which lets the bounding box tests prune sooner.
                if (nodeFromSource.BoundingBox.GetVolume() > nodeFromTarget.BoundingBox.GetVolume())
                {
                    CalculateMinDistanceBvh(nodeFromSource.Left, nodeFromTarget, tolerance, token, ref currentBestResult);
                    if (currentBestResult.Distance <= Epsilon)
                    {
                        currentBestResult.Distance = 0;
                        return;
                    }
                    CalculateMinDistanceBvh(nodeFromSource.Right, nodeFromTarget, tolerance, token, ref currentBestResult);
                }
                else
                {
                    CalculateMinDistanceBvh(nodeFromSource, nodeFromTarget.Left, tolerance, token, ref currentBestResult);
                    if (currentBestResult.Distance <= Epsilon)
                    {
                        currentBestResult.Distance = 0;
                        return;
                    }
                    CalculateMinDistanceBvh(nodeFromSource, nodeFromTarget.Right, tolerance, token, ref currentBestResult);
                }
            }
        }

        /// <summary>
        /// Calculates the distance between two triangles
        /// </summary>
        private DistanceResult GetTriangleToTriangleDistance(Triangle3d triangleSource, Triangle3d triangleTarget)
        {
            // When the triangles cross, both reported points are set to the source triangle's
            // center instead of the true crossing point.
            if (CheckTriangleIntersection(triangleSource, triangleTarget))
            {
                return new DistanceResult
                {
                    Distance = 0.0,
                    PointOnSource = triangleSource.Center,
                    PointOnTarget = triangleSource.Center
                };
            }

            var bestResult = DistanceResult.MaxValue;

            // 1. Vertices of Source to Plane of Target
            UpdateIfCloser(GetPointToTriangleDistance(triangleSource.P1, triangleTarget, true), ref bestResult);
            UpdateIfCloser(GetPointToTriangleDistance(triangleSource.P2, triangleTarget, true), ref bestResult);
            UpdateIfCloser(GetPointToTriangleDistance(triangleSource.P3, triangleTarget, true), ref bestResult);

            // 2. Vertices of Target to Plane of Source
            UpdateIfCloser(GetPointToTriangleDistance(triangleTarget.P1, triangleSource, false), ref bestResult);
            UpdateIfCloser(GetPointToTriangleDistance(triangleTarget.P2, triangleSource, false), ref bestResult);
            UpdateIfCloser(GetPointToTriangleDistance(triangleTarget.P3, triangleSource, false), ref bestResult);

            // 3. Edges of Source to Edges of Target
            // Target Edge 1: P1-P2
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P1, triangleSource.P2, triangleTarget.P1, triangleTarget.P2), ref bestResult);
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P2, triangleSource.P3, triangleTarget.P1, triangleTarget.P2), ref bestResult);
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P3, triangleSource.P1, triangleTarget.P1, triangleTarget.P2), ref bestResult);

            // Target Edge 2: P2-P3
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P1, triangleSource.P2, triangleTarget.P2, triangleTarget.P3), ref bestResult);
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P2, triangleSource.P3, triangleTarget.P2, triangleTarget.P3), ref bestResult);
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P3, triangleSource.P1, triangleTarget.P2, triangleTarget.P3), ref bestResult);

            // Target Edge 3: P3-P1
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P1, triangleSource.P2, triangleTarget.P3, triangleTarget.P1), ref bestResult);
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P2, triangleSource.P3, triangleTarget.P3, triangleTarget.P1), ref bestResult);
            UpdateIfCloser(GetSegmentToSegmentDistance(triangleSource.P3, triangleSource.P1, triangleTarget.P3, triangleTarget.P1), ref bestResult);

            return bestResult;
        }

        /// <summary>
        /// Helper to update result only if the candidate is closer
        /// </summary>
        private void UpdateIfCloser(DistanceResult resultCandidate, ref DistanceResult bestResult)
        {
            if (resultCandidate.Distance < bestResult.Distance)
            {
                bestResult = resultCandidate;
            }
        }

        /// <summary>
        /// Checks if two triangles are intersecting
        /// </summary>
        private bool CheckTriangleIntersection(Triangle3d triangleSource, Triangle3d triangleTarget)
        {
            // Check all 3 edges of the source triangle against the target triangle
            if (IsSegmentIntersectingTriangleFace(triangleSource.P1, triangleSource.P2, triangleTarget)) return true;
            if (IsSegmentIntersectingTriangleFace(triangleSource.P2, triangleSource.P3, triangleTarget)) return true;
            if (IsSegmentIntersectingTriangleFace(triangleSource.P3, triangleSource.P1, triangleTarget)) return true;

            // Check all 3 edges of the target triangle against the source triangle
            if (IsSegmentIntersectingTriangleFace(triangleTarget.P1, triangleTarget.P2, triangleSource)) return true;
            if (IsSegmentIntersectingTriangleFace(triangleTarget.P2, triangleTarget.P3, triangleSource)) return true;
            if (IsSegmentIntersectingTriangleFace(triangleTarget.P3, triangleTarget.P1, triangleSource)) return true;

            return false;
        }

        /// <summary>
        /// Checks if triangle has intersection with segment
        /// </summary>
        private bool IsSegmentIntersectingTriangleFace(Point3d p1, Point3d p2, Triangle3d triangle)
        {
            // Edges of the triangle (relative to P1)
            var edge1 = triangle.P2 - triangle.P1;
            var edge2 = triangle.P3 - triangle.P1;

            // Calculate the triangle's plane normal
            var triangleNormal = edge1.CrossProduct(edge2);

            // If the triangle is degenerate (zero area), it has no face to intersect
            if (triangleNormal.X == 0 && triangleNormal.Y == 0 && triangleNormal.Z == 0)
                return false;

            // 1. Ray-Plane Intersection Logic
            // Solve for scalar 't' in the intersection point formula: P = P1 + t(P2 - P1)
            // Check if the segment crosses the infinite plane of the triangle
            var direction = p2 - p1;
            var originToTriangle = p1 - triangle.P1;

            var numerator = -triangleNormal.DotProduct(originToTriangle);
            var denominator = triangleNormal.DotProduct(direction);

            // Check for parallel lines (segment is parallel to triangle's plane)
            if (System.Math.Abs(denominator) < Epsilon)
                return false;

            // Calculate the parameterized distance 't' along the segment where intersection occurs
            var t = numerator / denominator;

            // Check if the intersection point lies within the actual segment bounds [0, 1]
            // We use a small epsilon to account for floating-point errors at exact vertices
            if (t < -Epsilon || t > 1.0 + Epsilon)
                return false;

            // 2. Point-in-Triangle Logic (Barycentric approach)
            var intersectionPoint = p1 + direction * t;

            // Calculate dot products for barycentric coordinates
            var dotEdge1 = edge1.DotProduct(edge1);
            var dotEdge1Edge2 = edge1.DotProduct(edge2);
            var dotEdge2 = edge2.DotProduct(edge2);

            var pointRelativeToTriangle = intersectionPoint - triangle.P1;
            var dotPointEdge1 = pointRelativeToTriangle.DotProduct(edge1);
            var dotPointEdge2 = pointRelativeToTriangle.DotProduct(edge2);

            // Calculate Barycentric coordinates (u, v)
            var denom = (dotEdge1Edge2 * dotEdge1Edge2) - (dotEdge1 * dotEdge2);

            // If the triangle is degenerate (zero area), it has no inside and no face to intersect
            if (System.Math.Abs(denom) < Epsilon)
                return false;

            // Check if the point is inside the triangle (with small allowance for edges)
            var u = ((dotEdge1Edge2 * dotPointEdge2) - (dotEdge2 * dotPointEdge1)) / denom;
            // BarycentricTolerance is looser than Epsilon so that crossings right on a shared edge
            // are still counted. The field comment ties this to hangers built from several short
            // triangles.
            if (u < -BarycentricTolerance || u > 1.0 + BarycentricTolerance)
                return false;

            var v = ((dotEdge1Edge2 * dotPointEdge1) - (dotEdge1 * dotPointEdge2)) / denom;
            // The u + v bound rejects points beyond the edge opposite P1. Together with u >= 0 and
            // v >= 0 it keeps the point inside the triangle.
            if (v < -BarycentricTolerance || u + v > 1.0 + BarycentricTolerance)
                return false;

            return true;
        }

        /// <summary>
        /// Calculates the closest triangle-point to point-point distance from source triangle and target points for global scope <see cref="DistanceResult"/>.
        /// </summary>
        private DistanceResult GetPointToTriangleDistance(Point3d point, Triangle3d triangle, bool pointIsOnSourceTriangle)
        {
            var closestPointOnTriangle = GetPointToTriangleDistance(point, triangle);
            return new DistanceResult
            {
                Distance = point.DistanceTo(closestPointOnTriangle),
                PointOnSource = pointIsOnSourceTriangle ? point : closestPointOnTriangle,
                PointOnTarget = pointIsOnSourceTriangle ? closestPointOnTriangle : point
            };
        }

        /// <summary>
        /// Calculates points for the closest triangle-point to point-point.
        /// </summary>
        private Point3d GetPointToTriangleDistance(Point3d sourcePoint, Triangle3d triangle)
        {
            // Finds the closest point on the triangle by sorting the unnormalized barycentric
            // coordinates (s, t) into one of seven regions, then clamping onto the face, an edge
            // or a vertex. det is zero for a degenerate triangle, which would make region 0 divide
            // by zero.
            var edge0 = triangle.P2 - triangle.P1;
            var edge1 = triangle.P3 - triangle.P1;
            var v0 = triangle.P1 - sourcePoint;

            var a = edge0.DotProduct(edge0);
            var b = edge0.DotProduct(edge1);
            var c = edge1.DotProduct(edge1);
            var d = edge0.DotProduct(v0);
            var e = edge1.DotProduct(v0);

            var det = a * c - b * b;
            var s = b * e - c * d;
            var t = b * d - a * e;

            double u, v;

            // s + t <= det means the projection falls on P1's side of the edge P2-P3, in regions
            // 0, 3, 4 or 5. Otherwise it falls beyond that edge, in regions 1, 2 or 6.
            if (s + t <= det)
            {
                if (s < 0.0)
                {
                    if (t < 0.0) // Region 4
                    {
                        if (d < 0.0)
                        {
                            v = 0.0;
                            u = Clamp(-d / a, 0.0, 1.0);
                        }
                        else
                        {
                            u = 0.0;
                            v = Clamp(-e / c, 0.0, 1.0);
                        }
                    }
                    else // Region 3
                    {
                        u = 0.0;
                        v = Clamp(-e / c, 0.0, 1.0);
                    }
                }
                else if (t < 0.0) // Region 5
                {
                    v = 0.0;
                    u = Clamp(-d / a, 0.0, 1.0);
                }
                else // Region 0
                {
                    var invDet = 1.0 / det;
                    u = s * invDet;
                    v = t * invDet;
                }
            }
            else
            {
                if (s < 0.0) // Region 2
                {
                    var tmp0 = b + d;
                    var tmp1 = c + e;
                    if (tmp1 > tmp0)
                    {
                        var numer = tmp1 - tmp0;
                        var denom = a - 2.0 * b + c;
                        u = Clamp(numer / denom, 0.0, 1.0);
                        v = 1.0 - u;
                    }
                    else
                    {
                        u = 0.0;
                        v = Clamp(-e / c, 0.0, 1.0);
                    }
                }
                else if (t < 0.0) // Region 6
                {
                    var tmp0 = b + e;
                    var tmp1 = a + d;
                    if (tmp1 > tmp0)
                    {
                        var numer = tmp1 - tmp0;
                        var denom = a - 2.0 * b + c;
                        v = Clamp(numer / denom, 0.0, 1.0);
                        u = 1.0 - v;
                    }
                    else
                    {
                        v = 0.0;
                        u = Clamp(-d / a, 0.0, 1.0);
                    }
                }
                else // Region 1
                {
                    var numer = c + e - b - d;
                    var denom = a - 2.0 * b + c;
                    u = Clamp(numer / denom, 0.0, 1.0);
                    v = 1.0 - u;
                }
            }

            return triangle.P1 + edge0 * u + edge1 * v;
        }

        /// <summary>
        /// Calculates the closest distance between two segments.
        /// </summary>
        private DistanceResult GetSegmentToSegmentDistance(Point3d p1, Point3d p2, Point3d q1, Point3d q2)
        {
            var dir1 = p2 - p1;
            var dir2 = q2 - q1;
            var origin1ToOrigin2 = p1 - q1;

            var a = dir1.DotProduct(dir1);
            var e = dir2.DotProduct(dir2);
            var f = dir2.DotProduct(origin1ToOrigin2);

            double s, t;

            // Segments shorter than the square root of Epsilon are treated as points, which avoids
            // dividing by a near-zero length.
            if (a <= Epsilon && e <= Epsilon)
            {
                s = t = 0.0;
            }
            else if (a <= Epsilon)
            {
                s = 0.0;
                t = Clamp(f / e, 0.0, 1.0);
            }
            else
            {
                var c = dir1.DotProduct(origin1ToOrigin2);
                if (e <= Epsilon)
                {
                    t = 0.0;
                    s = Clamp(-c / a, 0.0, 1.0);
                }
                else
                {
                    var b = dir1.DotProduct(dir2);
                    var denom = a * e - b * b;

                    // A denominator at or below Epsilon means the segments are nearly parallel.
                    // Any s then works, so s starts at 0 and t is found from it.
                    if (denom > Epsilon)
                        s = Clamp((b * f - c * e) / denom, 0.0, 1.0);
                    else
                        s = 0.0;

                    // When t falls outside [0, 1], it is clamped and s is recomputed for the
                    // clamped end, so both parameters stay on their segments.
                    t = (b * s + f) / e;
                    if (t < 0.0)
                    {
                        t = 0.0;
                        s = Clamp(-c / a, 0.0, 1.0);
                    }
                    else if (t > 1.0)
                    {
                        t = 1.0;
                        s = Clamp((b - c) / a, 0.0, 1.0);
                    }
                }
            }

            var pA = p1 + dir1 * s;
            var pB = q1 + dir2 * t;

            return new DistanceResult
            {
                Distance = pA.DistanceTo(pB),
                PointOnSource = pA,
                PointOnTarget = pB
            };
        }

        /// <summary>
        /// Clamps a value x to within the range [min, max].
        /// </summary>
        private double Clamp(double x, double min, double max) => x < min ? min : (x > max ? max : x);

        /// <summary>
        /// Gets the display name of the document.
        /// </summary>
        private string GetDocumentName(Document document)
        {
            if (document == null)
                return "Unknown Document";

            var title = string.IsNullOrEmpty(document.PathName) ? document.Title : System.IO.Path.GetFileNameWithoutExtension(document.PathName);
            return string.IsNullOrEmpty(title) ? "Unknown Document" : title;
        }

        /// <summary>
        /// Gets the display name of the view.
        /// </summary>
        private string GetViewName(View view)
        {
            if (this.ElementsSource == ClashElementsSource.Model)
                return "Entire Model";

            if (view == null)
                return "Unknown View";

            var title = view.Name;
            return string.IsNullOrEmpty(title) ? "Unknown View" : title;
        }

        /// <summary>
        /// Gets or creates cache data for an element
        /// </summary>
        private ElementCacheData GetOrCreateCacheData(Dictionary<(string linkId, string elementId), ElementCacheData> elementCache, ElementInfoModel elementInfo, ElementInfoModel revitLinkInfo, bool isSource)
        {
            var key = (revitLinkInfo.UniqueId, elementInfo.UniqueId);
            var element = elementInfo.Element;

            if (!elementCache.TryGetValue(key, out var cacheData))
            {
                var type = ClashViewModel_Revit.GetNameType(element);
                var name = type.Item1;
                var subType = type.Item2;

                cacheData = new ElementCacheData { Name = name, Type = subType };
                elementCache[key] = cacheData;
            }

            // Level and location are filled in only for an element seen as a source. Because the
            // cache is shared, an element first seen as a target gets them later if it also
            // appears as a source.
            if (isSource && cacheData.Level == null)
            {
                // Get only SOURCE location and level!
                cacheData.Level = ClashViewModel_Revit.GetLevelName(element);
                cacheData.Location = ClashViewModel_Revit.GetFullLocationString(element, cacheData.Level);
            }

            return cacheData;
        }

        /// <summary>
        /// Result of a distance calculation with the closest points on source and target
        /// </summary>
        private struct DistanceResult
        {
            public double Distance;
            public Point3d PointOnSource;
            public Point3d PointOnTarget;
            /// <summary>
            /// The start value for minimum searches. Any real distance replaces it, and a pair with
            /// none in range keeps double.MaxValue.
            /// </summary>
            public static readonly DistanceResult MaxValue = new DistanceResult { Distance = double.MaxValue, PointOnSource = new Point3d(), PointOnTarget = new Point3d() };
        }

        /// <summary>
        /// This is an optimization to store element in a tree structure for faster calculation <see cref="BvhNode3d"/>
        /// </summary>
        private class AnalysisObject
        {
            internal ElementInfoModel ElementInfo { get; }
            internal ElementInfoModel RevitLinkInfo { get; }
            internal BvhNode3d BvhTree { get; }
            internal BoundingBox3d BoundingBox { get; }
            internal AnalysisObject(ElementInfoModel elementInfo, ElementInfoModel revitLinkInfo, BvhNode3d bvhTree)
            {
                this.ElementInfo = elementInfo;
                this.RevitLinkInfo = revitLinkInfo;
                this.BvhTree = bvhTree;
                this.BoundingBox = bvhTree.BoundingBox;
            }

            internal AnalysisObject(Element element, RevitLinkInstance linkInstance, BvhNode3d bvhTree)
            {
                this.ElementInfo = new ElementInfoModel(element);
                this.RevitLinkInfo = new ElementInfoModel(linkInstance);
                this.BvhTree = bvhTree;
                this.BoundingBox = bvhTree.BoundingBox;
            }
        }

        private class ClashResultDetailed
        {
            internal ElementInfoModel SourceElementInfo { get; }
            internal ElementInfoModel SourceRevitLinkInfo { get; }
            internal Point3d PointOnSource { get; }
            internal ElementInfoModel TargetElementInfo { get; }
            internal ElementInfoModel TargetRevitLinkInfo { get; }
            internal Point3d PointOnTarget { get; }
            internal double Distance { get; }

            internal ClashResultDetailed(ElementInfoModel sourceElementInfo, ElementInfoModel sourceRevitLinkInfo, Point3d pointOnSource, ElementInfoModel targetElementInfo, ElementInfoModel targetRevitLinkInfo, Point3d pointOnTarget, double distance)
            {
                this.SourceElementInfo = sourceElementInfo;
                this.SourceRevitLinkInfo = sourceRevitLinkInfo;
                this.PointOnSource = pointOnSource;

                this.TargetElementInfo = targetElementInfo;
                this.TargetRevitLinkInfo = targetRevitLinkInfo;
                this.PointOnTarget = pointOnTarget;
                this.Distance = distance;
            }
        }

        private class ElementCacheData
        {
            internal string Name { get; set; }
            internal string Type { get; set; }
            internal string Level { get; set; }
            internal string Location { get; set; }
        }

        private class ElementGeometry
        {
            internal ElementInfoModel ElementInfo { get; }
            internal ElementInfoModel RevitLinkInfo { get; }
            internal IEnumerable<Triangle3d> Triangles { get; }

            internal ElementGeometry(ElementInfoModel elementInfo, ElementInfoModel revitLinkInfo, IEnumerable<Triangle3d> triangles)
            {
                this.ElementInfo = elementInfo;
                this.RevitLinkInfo = revitLinkInfo;
                this.Triangles = triangles;
            }

            internal ElementGeometry(Element element, RevitLinkInstance linkInstance, IEnumerable<Triangle3d> triangles)
            {
                this.ElementInfo = new ElementInfoModel(element);
                this.RevitLinkInfo = new ElementInfoModel(linkInstance);
                this.Triangles = triangles;
            }
        }

        private class CandidateInfo
        {
            internal ElementInfoModel ElementInfo { get; }
            internal ElementInfoModel RevitLinkInfo { get; }
            internal Transform Transform { get; }
            internal BoundingBox3d BoundingBox { get; }

            internal CandidateInfo(Element element, RevitLinkInstance linkInstance, Transform transform, BoundingBox3d boundingBox)
            {
                this.ElementInfo = new ElementInfoModel(element);
                this.RevitLinkInfo = new ElementInfoModel(linkInstance);
                this.Transform = transform;
                this.BoundingBox = boundingBox;
            }
        }
        #endregion
    }
}
