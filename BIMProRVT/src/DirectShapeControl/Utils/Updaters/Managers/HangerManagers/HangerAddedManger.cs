/*
 * Reacts to elements added in an updater pass. Hangers that are direct shapes get an alignment
 * status recorded for each MEP they list. New MEP elements have aligned state carried over from a
 * copy reset to default, and while routing is active they can get a new hanger run. Link instances
 * have their linked alignment reset. Each element's work runs in its own RunSafe block with a
 * message naming the element id. The routing controller's unmanaged tracking is always cleared at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Routing;
using DirectShapeControl.Traverse;
using HangerWorksPro.RunSplitting;
using BradeLia.Logging;
using Galrinix.Revit.Filters;
using BradeLia.Revit.ElementData;
using Galrinix;
using Galrinix.Revit;
using HangerWorksPro_Revit;
using BradeLia.Revit.Extensions;
using BradeLia.Traversal.Revit;

namespace DirectShapeControl.Utils.Updaters.Managers.HangerManagers
{
    [Export(typeof(HangerManager))]
    class HangerAddedManger : HangerManager
    {
        public override int Order => 0;

        public HangerAddedManger() { }

        /// <summary>
        /// The branches are tested in order, so a direct shape that is not a hanger can still be
        /// handled as an MEP if the filter allows it. An element matching no branch is skipped.
        /// </summary>
        public override void Handle(UpdaterData data)
        {
            var document = data.GetDocument();
            var addedIds = data.GetAddedElementIds();
            try
            {
                foreach (var id in addedIds)
                {
                    var element = document.GetElement(id);
                    if (element is DirectShape directShape && HangerUtils.IsHanger(directShape))
                        ExceptionsExtensions.RunSafe(() =>AddSnappingStatusIfMissed(directShape),
                            $"Updater HAD: adding snapping status was failed for hanger {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
                    else if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(element))
                        ExceptionsExtensions.RunSafe(() =>
                            {
                                // Both calls share one guarded block, so an exception in the
                                // clearing step also skips the routing check for that element.
                                ClearSnappedStatus(element);
                                CheckRoutingAdding(element);
                            },
                            $"Updater HAD: process new MEP {element?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
                    else if (element is RevitLinkInstance)
                        ExceptionsExtensions.RunSafe(() => ClearSnappedStatus(element),
                            $"Updater HAD: process new Revit Link Instance {element?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
                }
            }
            catch (Exception exception)
            {
                // Only exceptions that escape the per-element RunSafe blocks reach this handler.
                // They are logged and rethrown unchanged.
                Log.Instance.Error(exception);
                throw;
            }
            finally
            {
                // This runs in finally, so the tracking is cleared even when the loop throws.
                RoutingController.GetInstance().ClearUnmanagedTracking();
            }
        }

        /// <summary>
        /// In case of copying actively snapped hanger, its snapping status will be removed and set to default
        /// </summary>
        private void ClearSnappedStatus(Element element)
        {
            // Link instances keep alignment in their own linked model. Other elements use
            // AlignedModel. In both cases the default is written only when something is aligned,
            // which avoids a parameter write when there is nothing to clear.
            if (element is RevitLinkInstance rli)
            {
                if(HangerParametersUtils.GetLinkedAlignedProperties(rli).AlignedModels.Count > 0)
                    HangerParametersUtils.SetLinkedAlignedProperties(rli, LinkedAlignedModel.GetDefault());
            }
            else
            {
                if (HangerParametersUtils.GetAlignedProperties(element, new HangerDocumentInfo(element.Document))
                    .AlignedDirectShapesUniqueId.Any())
                    HangerParametersUtils.SetAlignedProperties(element, AlignedModel.GetDefault());
            }
        }
        /// <summary>
        /// In case of adding a new MEP, it is going to be hung on an adjacent run.
        /// </summary>
        private void CheckRoutingAdding(Element mep)
        {
            // Cheap checks come first: no active routing or no connections means the new MEP is
            // left without a hanger run.
            if (!RoutingController.GetInstance().IsRoutingActive)
                return;
            if (!mep.HasConnections())
                return;

            IEnumerable<string> hangersIds = null;
            ExceptionsExtensions.RunUnsafe(() =>
                {
                    var galrinixWithRuns = mep.GetFirstMepWithHangerRun();
                    // A missing neighbouring run yields an empty list, so hangersIds stays null
                    // only if this block stopped before the assignment.
                    hangersIds = galrinixWithRuns?.GetAlignedProperties(new HangerDocumentInfo(mep.Document))
                        .AlignedDirectShapesUniqueId ?? new List<string>();
                },
                $"Updater HAD: retrieving hangers from {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

            // Each stage below fills a variable inside a RunUnsafe block. The check that follows
            // it ends the method when that variable was left null or empty.
            if (hangersIds == null || !hangersIds.Any())
                return;

            DirectShape hanger = null;
            HangerSettings settings = null;
            ExceptionsExtensions.RunUnsafe(() =>
                {
                    // Picks the first aligned hanger that resolves to a DirectShape and has
                    // IsDistributed set. settings is overwritten on every resolved hanger, but it
                    // belongs to the chosen hanger when the loop breaks. If no hanger qualifies,
                    // hanger stays null and the method returns.
                    foreach (var hangerId in hangersIds)
                    {
                        if (!(mep.Document.GetElement(hangerId) is DirectShape hangerElement))
                            continue;

                        settings = HangerParametersUtils.GetHangerProperties(hangerElement);
                        if (settings?.IsDistributed == true)
                        {
                            hanger = hangerElement;
                            break;
                        }
                    }
                },
                $"Updater HAD: retrieving any valid hanger from {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
            
            if (hanger == null)
                return;

            IEnumerable<int> traversedGalrinix = null;
            ExceptionsExtensions.RunUnsafe(() => traversedGalrinix = TraversalExtensions.TraverseRunsBetweenGroupElements(mep),
                $"Updater HAD: traverse of {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

            // The method also stops when the traversal result includes the new MEP's own integer
            // id.
            if (traversedGalrinix == null || traversedGalrinix.Contains(mep.Id.GetValue_Integer()))
                return;

            List<ValueTuple<HangerWorksPro.RunSplitting.IHangerRun, List<XYZ>>> runsAndInsertionPoints = null;
            ExceptionsExtensions.RunUnsafe(() =>
                {
                    var mepElementPoolRunSplitter = new MEPElementPool(mep.Document, null);
                    var hangerRSOperator = new HangerPlacementOperator_DirectShape(new Autodesk.Revit.UI.UIDocument(mep.Document),
                        hanger.Document, mepElementPoolRunSplitter);
                    // Points are computed for the new MEP alone, with a zero translation, so they
                    // stay in the MEP document's coordinates.
                    runsAndInsertionPoints = hangerRSOperator.GetInsertionPoints(new List<Element>() { mep }, settings,
                        Transform.CreateTranslation(XYZ.Zero));
                },
                $"Updater HAD: calculation of placement points for new MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

            if (runsAndInsertionPoints == null || !runsAndInsertionPoints.Any())
                return;

            ExceptionsExtensions.RunUnsafe(() =>
                {
                    List<XYZ> points = null;
                    HangerSettings hangerFromRunSettings = null;
                    ExceptionsExtensions.RunUnsafe(() =>
                        {
                            // Only the first run's points are used, even when several runs are
                            // returned.
                            points = runsAndInsertionPoints[0].Item2.ToList();
                            hangerFromRunSettings = settings.Clone();
                            // The clone gets an empty MepIds list so the new run does not inherit
                            // the source hanger's MEP list. The new MEP is passed separately to
                            // CreateHangerRun.
                            hangerFromRunSettings.MepIds = new List<string>();
                        },
                        $"Updater HAD: gettings settings for creation of hanger's run for new MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

                    if (points != null && hangerFromRunSettings != null)
                        CreateHangerRun(mep.Document, points, new List<Element>() { mep },
                            hangerFromRunSettings);
                },
                $"Updater HAD: creation of hanger's run for new MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
        }

        /// <summary>
        /// Adds a direct alignment status for each MEP id in the hanger's settings that still
        /// resolves in the hanger's own document. ToList iterates over a snapshot of the ids. Each
        /// id is guarded separately, so one failure does not stop the rest.
        /// </summary>
        private static void AddSnappingStatusIfMissed(DirectShape hanger)
        {
            var config = HangerParametersUtils.GetHangerProperties(hanger);
            var documentInfo = HangerUtils.GetDocumentInfo(hanger, config);
            foreach (var mepId in config.MepIds.ToList())
            {
                if (!(hanger.Document.GetElement(mepId) is Element mep)) continue;
                ExceptionsExtensions.RunSafe(() => HangerParametersUtils.AddDirectAlignmentStatus(hanger, mepId, documentInfo),
                    $"Updater HAD: adding of alignment status for MEP {mep?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
            }
        }
    }
}
