/*
 * Reacts to the elements added in one updater pass, sorting each into one of three cases. Hanger
 * DirectShapes get their per-MEP alignment status restored from their stored settings. MEP
 * elements accepted by the filter lose any carried-over aligned-hanger data and, while routing is
 * active, may get a new hanger run placed from a distributed hanger's settings. Revit link
 * instances have their aligned-model data reset. Every element is processed under its own RunSafe,
 * and the routing controller's unmanaged tracking is cleared after every pass, including one that
 * throws.
 */
using DirectShapeControl.Extensions;
using System.Linq;

namespace DirectShapeControl.Utils.Updaters.Managers.HangerManagers
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using System.ComponentModel.Composition;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeControl.Routing;
    using BradeLia.Logging;
    using BradeLia.Revit.Extensions;
    using BradeLia.Revit.ElementData;
    using BradeLia.Traversal.Revit;
    using HangerWorksPro.RunSplitting;

    /// <summary>
    /// Exported through MEF under the HangerManager contract, so it is picked up by type alongside
    /// HangerDeletedManager, whose Order is 3.
    /// </summary>
    [Export(typeof(HangerManager))]
    class HangerAddedManger : HangerManager
    {
        public override int Order => 0;

        public HangerAddedManger()
        {

        }

        public override void Handle(UpdaterData data)
        {
            var document = data.GetDocument();
            var addedElements = data.GetAddedElementIds();

            try
            {
                foreach (var addedElementId in addedElements)
                {
                    var element = document.GetElement(addedElementId);

                    // The checks are exclusive and run in this order, so a hanger DirectShape is
                    // never passed to the MEP filter.
                    if (element is DirectShape directShape && HangerUtils.IsHanger(directShape))
                        ExceptionsExtensions.RunSafe(() => AddSnappingStatusIfMissed(directShape), $@"Updater HAD: adding snapping status was failed for hanger {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
                    else if (Galrinix.Revit.Filters.MepFilter.GetInstance(Galrinix.MepSystemShape.ANY).AllowElement(element))
                        ExceptionsExtensions.RunSafe(() =>
                        {
                            // The reset runs before the routing check, so alignment data the new
                            // element carried over is already cleared when CheckRoutingAdding
                            // reads alignment properties.
                            ClearSnappedStatus(element);
                            CheckRoutingAdding(element);
                        }, $@"Updater HAD: process new MEP {element?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
                    else if (element is RevitLinkInstance)
                        ExceptionsExtensions.RunSafe(() => ClearSnappedStatus(element), $@"Updater HAD: process new Revit Link Instance {element?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
                    }
            }
            catch (System.Exception e)
            {
                // Errors that escape the per-element RunSafe calls are logged and rethrown
                // unchanged; the finally block still runs.
                Log.Instance.Error(e);
                throw;
            }
            finally
            {
                RoutingController.GetInstance().ClearUnmanagedTracking();
            }
        }

        /// <summary>
        /// Writes the default model only when something is recorded: for a link, when at least one
        /// aligned model exists; for any other element, when at least one aligned DirectShape
        /// unique id is stored. Elements with nothing to clear get no parameter write.
        /// </summary>
        void ClearSnappedStatus(Element element)
        {
            if (element is RevitLinkInstance link)
            {
                var alignedLink = HangerParametersUtils.GetLinkedAlignedProperties(link);
                if (alignedLink.AlignedModels.Count > 0)
                    HangerParametersUtils.SetLinkedAlignedProperties(link, DirectShapeControl.Model.LinkedAlignedModel.GetDefault());
            }
            else
            {
                var props = HangerParametersUtils.GetAlignedProperties(element, new HangerDocumentInfo(element.Document));
                if (props.AlignedDirectShapesUniqueId.Any())
                {
                    HangerParametersUtils.SetAlignedProperties(element, DirectShapeControl.Model.AlignedModel.GetDefault());
                }
            }
        }

        /// <summary>
        /// Works as a chain of RunUnsafe stages. After each stage the captured result is checked,
        /// and the method returns when it is null or empty, so a stage that does not assign its
        /// variable ends the chain.
        /// </summary>
        void CheckRoutingAdding(Element mep)
        {
            if (!RoutingController.GetInstance().IsRoutingActive || !mep.HasConnections())
                return;

            IEnumerable<string> hangersIds = null;
            ExceptionsExtensions.RunUnsafe(() =>
            {
                var firstMep = DirectShapeControl.Traverse.TraverseGroupingUtils.GetFirstMepWithHangerRun(mep);
                // When no MEP with a hanger run is found, the result is an empty list, which ends
                // the method at the next check.
                hangersIds = (firstMep is null ? null : HangerParametersUtils.GetAlignedProperties(firstMep, new HangerDocumentInfo(mep.Document)).AlignedDirectShapesUniqueId) ?? new List<string>();
            }, $"Updater HAD: retrieving hangers from {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

            if (hangersIds == null || !hangersIds.Any())
                return;

            HangerSettings settings = null;
            DirectShape hanger = null;
            ExceptionsExtensions.RunUnsafe(() =>
            {
                // Takes the first hanger whose settings are distributed. If none qualifies,
                // settings may still hold the last hanger's values, but hanger stays null and the
                // method returns below.
                foreach (var hangerId in hangersIds)
                {
                    if (mep.Document.GetElement(hangerId) is not DirectShape h)
                        continue;

                    settings = HangerParametersUtils.GetHangerProperties(h);
                    if (settings?.IsDistributed is true)
                    {
                        hanger = h;
                        break;
                    }
                }
            }, $"Updater HAD: retrieving any valid hanger from {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

            if (hanger is null) return;

            IEnumerable<int> traversedGalrinix = null;
            ExceptionsExtensions.RunUnsafe(() =>
            {
                // Select is deferred, so the ids are produced when Contains enumerates them below.
                traversedGalrinix = mep.Traverse(TraverseConfig.GetFastSystemTraversal()).Select(m => m.Id.GetValue_Integer());
            }, $"Updater HAD: traverse of {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

            // Continues only when the traversal produced a result that does not include the MEP's
            // own id.
            if (traversedGalrinix == null || 
                traversedGalrinix.Contains(mep.Id.GetValue_Integer()))
                {
                    return;
            }

            List<(IHangerRun, List<XYZ>)> runsAndInsertionPoints = null;
            ExceptionsExtensions.RunUnsafe(() =>
            {
                var elementPool = new MEPElementPool(mep.Document);
                var hangerPlacementOperator = new HangerWorksPro_Revit.HangerPlacementOperator_DirectShape(new Autodesk.Revit.UI.UIDocument(mep.Document), hanger.Document, elementPool);
                    // Only the new MEP is passed, with an identity translation, so the points are
                    // computed in the MEP's own coordinates using the distributed hanger's
                    // settings.
                    runsAndInsertionPoints = hangerPlacementOperator.GetInsertionPoints(new List<Element> { mep}, settings, Transform.CreateTranslation(XYZ.Zero));
            }, $"Updater HAD: calculation of placement points for new MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

            if (runsAndInsertionPoints != null && runsAndInsertionPoints.Any())
                ExceptionsExtensions.RunUnsafe(() =>
                {
                    List<XYZ> points = null;
                    HangerSettings hangerFromRunSettings = null;
                    ExceptionsExtensions.RunUnsafe(() =>
                    {
                        // Only the first run's insertion points are used. The settings are cloned
                        // and MepIds emptied, so the new run does not inherit the source hanger's
                        // MEP list.
                        points = runsAndInsertionPoints[0].Item2.ToList();
                        hangerFromRunSettings = settings.Clone();
                        hangerFromRunSettings.MepIds = new List<string>();
                    }, $"Updater HAD: gettings settings for creation of hanger's run for new MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
                    // The run is created only when both the points and the settings were produced
                    // by the step above.
                    if (points != null && hangerFromRunSettings != null)
                        CreateHangerRun(mep.Document, points, new List<Element> { mep }, hangerFromRunSettings);
                }, $"Updater HAD: creation of hanger's run for new MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
        }

        /// <summary>
        /// Restores the direct alignment status from a hanger's settings onto each MEP that still
        /// exists. Ids of deleted GalriNix are skipped.
        /// </summary>
        static void AddSnappingStatusIfMissed(DirectShape hanger)
        {
            var settings = HangerParametersUtils.GetHangerProperties(hanger);
            // Computed once and shared by every MEP id in the loop.
            HangerDocumentInfo documentInfo = HangerUtils.GetDocumentInfo(hanger, settings);

            // ToList takes a copy of the ids, so the loop does not enumerate settings.MepIds
            // directly while alignment status is being written.
            foreach (var mepId in settings.MepIds.ToList())
            {
                var mep = hanger.Document.GetElement(mepId);
                if (mep is null) continue;
                // Each id gets its own RunSafe, so a failure for one MEP is logged and the
                // remaining ids are still processed.
                ExceptionsExtensions.RunSafe(() => HangerParametersUtils.AddDirectAlignmentStatus(hanger, mepId, documentInfo), $"Updater HAD: adding of alignment status for MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
            }
        }
    }
}
