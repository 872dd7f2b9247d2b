/*
 * Base for updater managers that keep DirectShape hangers matched to the MEP elements (GalriNix)
 * whose ids their hanger settings store. Alignment rebuilds a hanger's settings and geometry from
 * those elements. It splits trapeze hangers that carry too few of them, deletes hangers left with
 * none, and moves the rest through a new transform. Spacing updates gather a whole connected run
 * of hangers, compute new insertion points and pass them to a run update manager. Run creation
 * places one hanger per point. Static id lists, shared by every subclass instance, make each
 * modify or assign step act for a given hanger only on alternate calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils.HangerRunUpdate;
using HangerWorksPro.RunSplitting;
using HangerWorksPro_Revit;
using HangerWorksPro_Revit.HangerPlacement;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using BradeLia.Logging;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.PropertyData.PropDefs;
using BradeLia.Revit.Utilities;
using Galrinix;
using Galrinix.Revit;
using static DirectShapeControl.Extensions.ExceptionsExtensions;

namespace DirectShapeControl.Utils.Updaters.Managers
{
    /// <summary>
    /// A class to manage hangers updates
    /// </summary>
    internal abstract class HangerManager : IUpdaterManager
    {
        /// <summary>
        /// These lists are static, so every manager subclass reads and writes the same marks. The
        /// integer lists record hanger ids whose last modify, assign or parameter step ran, and the
        /// next call for that id only clears the mark.
        /// </summary>
        private static List<int> _lastHangerUpdated = new List<int>();
        private static List<int> _lastHangerRenamed = new List<int>();
        private static List<int> _lastGalrinixUpdated = new List<int>();
        private static List<int> _hangerSplitUpdated = new List<int>();
        /// <summary>
        /// Passed to each HangerAlignUtils traversal and split-assignment call, so all managers
        /// share one collection of traversal results.
        /// </summary>
        private static List<IEnumerable<Element>> _lastTraverses = new List<IEnumerable<Element>>();
        private static List<int> _lastHangerParametersUpdated = new List<int>();

        public abstract int Order { get; }

        public abstract void Handle(UpdaterData data);

        /// <summary>
        /// Static, so it affects every manager at once. tryUpdateSpacingAndOffsets reads it to stop
        /// skipping hangers that were modified in the same change.
        /// </summary>
        protected static bool ToForceRunUpdate = false;

        /// <summary>
        /// These protected properties expose the static lists above, not per-instance copies.
        /// </summary>
        protected List<int> lastHangerUpdated => _lastHangerUpdated;
        protected List<int> lastHangerRenamed => _lastHangerRenamed;

        protected List<int> lastGalrinixUpdated => _lastGalrinixUpdated;

        protected List<int> lastSplitUpdated => _hangerSplitUpdated;

        protected List<IEnumerable<Element>> lastTraverses => _lastTraverses;
        protected List<int> lastHangerParametersUpdated => _lastHangerParametersUpdated;

        protected HangerManager()
        {
        }

        /// <summary>
        /// Force run of next updates.
        /// </summary>
        public static void ForceRunUpdate()
        {
            // Stays set until DeforceRunUpdate is called.
            ToForceRunUpdate = true;
        }

        /// <summary>
        /// Cancel to run forced updates.
        /// </summary>
        public static void DeforceRunUpdate()
        {
            ToForceRunUpdate = false;
        }

        internal void TryUpdateHanger(DirectShape hanger)
        {
            // Goes through the lastHangerUpdated toggle, so for a given id only every other call
            // really rebuilds the hanger.
            tryModifyDirectShape(hanger, ds => { HangerUtils.UpdateHanger(ds); });
        }

        internal void TryUpdateHanger(DirectShape directShape, Transform transform)
        {
            // Same toggle as above, but the hanger is rebuilt with the supplied transform.
            // UpdateHangerAlignment uses this overload once it has a new transform.
            tryModifyDirectShape(directShape, ds => HangerUtils.UpdateHanger(ds, transform));
        }

        internal void TryAssignParameters(DirectShape directShape)
        {
            // Uses the shared assigner instance, and the lastHangerRenamed toggle decides whether
            // it runs.
            tryAssignParameters(directShape, DirectShapeParameters.ParametersAssignerManager.GetInstance().Assign);
        }

        /// <summary>
        /// Toggle: if the id is not marked, the action runs and the id is then marked. If it is
        /// already marked, the action is skipped and the mark is removed. Two calls in a row for
        /// hanger 5 therefore run the action once and leave the list without 5.
        /// </summary>
        private void tryModifyDirectShape(DirectShape hanger, Action<DirectShape> actionToModify)
        {
            if (!lastHangerUpdated.Contains(hanger.Id.GetValue_Integer()))
            {
                ExceptionsExtensions.RunSafe(() =>
                {
                    actionToModify.Invoke(hanger);
                }, $"Updater HM: try modify hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} was faield.");
                // The id is marked after RunSafe returns, whether or not the action itself
                // succeeded.
                lastHangerUpdated.Add(hanger.Id.GetValue_Integer());
                return;
            }
            lastHangerUpdated.Remove(hanger.Id.GetValue_Integer());
        }

        /// <summary>
        /// Same toggle as tryModifyDirectShape, on lastHangerRenamed. There is no RunSafe wrapper
        /// here, so if assignAction throws, the id is never marked.
        /// </summary>
        private void tryAssignParameters(DirectShape hanger, Action<DirectShape> assignAction)
        {
            if (!lastHangerRenamed.Contains(hanger.Id.GetValue_Integer()))
            {
                assignAction.Invoke(hanger);
                lastHangerRenamed.Add(hanger.Id.GetValue_Integer());
                return;
            }
            lastHangerRenamed.Remove(hanger.Id.GetValue_Integer());
        }

        /// <summary>
        /// True only when the element carries the BIMPro DirectShape property and the updater data
        /// reports a change of that parameter on the element. A missing property gives false.
        /// </summary>
        protected static bool isHangerParameterChanged(Element element, UpdaterData data)
        {
            var parameter = BradeLia.Revit.PropertyData.PropDefs.BIMPro.directShapeProperties.RetrieveProperty(element);
            // The "is var" pattern always matches. It only names the change type so it can be
            // passed to IsChangeTriggered.
            return parameter != null && Element.GetChangeTypeParameter(parameter.Id) is var typeParameter && data.IsChangeTriggered(element.Id, typeParameter); ;
        }

        /// <summary>
        /// Update hanger aligment by new M.E.P's.
        /// </summary>
        /// <param name="hanger">Hanger</param>
        /// <param name="origin">XYZ Origin for alignment</param>
        /// <param name="galrinix">List of M.E.P's to align</param>
        /// <param name="multiHangerSettings">MultiHangerSettings to recalculate hanger direction</param>
        internal void UpdateHangerAlignmentByGalrinix(DirectShape hanger, XYZ origin, IEnumerable<Element> galrinix = null,
            MultiHangerSettings multiHangerSettings = null)
        {
            // Explicit multi-hanger settings take precedence over the settings stored on the
            // hanger.
            HangerSettings properties = null;
            if (multiHangerSettings != null)
                properties = multiHangerSettings;
            else
                properties = hanger.GetHangerProperties();
            if (galrinix != null)
            {
                // The supplied GalriNix replace the hanger's MEP list before split assignment and
                // condition refresh read it.
                properties.MepIds = galrinix.Select(m => m.UniqueId).ToList();
                // Built after MepIds is replaced, so the document lookup sees the new MEP list.
                var documentInfo = HangerUtils.GetDocumentInfo(hanger, properties);
                HangerAlignUtils.UpdateSplittedAssignment(documentInfo.MepDocument, origin, properties, documentInfo.GetRevitLinkTransform(), lastTraverses);
                // The refresh result replaces properties, and the MEP ids are resolved by
                // GetElement in the MEP document.
                ExceptionsExtensions.RunUnsafe(() => properties = HangerUtils.RefreshConditionsSettings(hanger, properties, properties.MepIds.Select(mId => documentInfo.MepDocument.GetElement(mId)).ToList()), $"Updater HM: refresh consition settings was failed for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}");
            }

            var hangerGeometry = new HangerBuilderManager(hanger.Document, hanger, properties);
            // The builder is created only after any refresh, so it works from the final settings.
            UpdateHangerAlignment(properties, hangerGeometry, hanger, origin); ;
        }

        /// <summary>
        /// Update hanger aligment by new M.E.P's.
        /// </summary>
        /// <param name="properties">Hanger settings</param>
        /// <param name="hangerGeometry">Hanger building model</param>
        /// <param name="hanger">Hanger</param>
        /// <param name="origin">XYZ Origin for alignment</param>
        private void UpdateHangerAlignment(HangerSettings properties, HangerBuilderManager hangerGeometry, DirectShape hanger, XYZ origin)
        {
            // Resolves which documents hold the hanger and its GalriNix. The MEP document may be a
            // linked one, with its link transform.
            var documentInfo = HangerUtils.GetDocumentInfo(hanger, properties);

            // GalriNix are resolved again from the stored ids, so snapping uses the current state of
            // the MEP document.
            var updatedGalrinix = properties.MepIds.Select(pId => MepUtils.GetMep(documentInfo.MepDocument, pId)).ToList();

            // A snapping failure does not stop the alignment. Later steps still run with whatever
            // snapping state the builder has.
            ExceptionsExtensions.RunUnsafe(() =>
                    hangerGeometry.RefreshSnappingProperties(origin, updatedGalrinix),
                    $"Updater HM: refresh snapping properties was failed during alignment update for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}."
                    );
            
            if (properties.MepIds.Any())
            {
                // A trapeze hanger carrying no more GalriNix than its rule's minimum is split. Extra
                // single hangers are placed at the same origin for every MEP after the first, and
                // this hanger keeps only the first MEP.
                if (properties is MultiHangerSettings multiHangerSettings && (multiHangerSettings.MepIds.Count <= multiHangerSettings.Rule.MinNumberOfRun))
                {
                    ExceptionsExtensions.RunUnsafe(() =>
                    {
                        // Rebuilds the element list by GetElement when the stored id count and the
                        // resolved list count differ, so Skip(1) lines up with MepIds.
                        if (properties.MepIds.Count != updatedGalrinix.Count())
                            updatedGalrinix = properties.MepIds.Select(id => documentInfo.MepDocument.GetElement(id)).ToList();
                        var galrinix = updatedGalrinix.Skip(1).ToList();
                        // A zero vector is passed and the last argument is false.
                        HangerPlacer_DirectShapeHanger.PlaceHanger(documentInfo.HangerDocument, origin, properties, galrinix, new System.Numerics.Vector3(), false);
                    }, $"Updater HM: split trapeze hanger by min number of run was failed during alignment update for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.");
                    ExceptionsExtensions.RunUnsafe(() =>
                    {
                        // Picks the rule condition that fits the size of the first remaining MEP.
                        // If none fits, the hanger keeps its current settings and builder.
                        var settings = multiHangerSettings.GetCorrectCondition(new List<MepSize>() { updatedGalrinix.FirstOrDefault().GetMainPrimaryMepSize() });
                        if (settings != null)
                        {
                            properties = multiHangerSettings.GenerateNewSettingsByCondition(settings);
                            // The builder is recreated so the transform below comes from the new
                            // single-MEP settings, snapped only to that first MEP.
                            hangerGeometry = new HangerBuilderManager(documentInfo.HangerDocument, hanger, properties);
                            hangerGeometry.RefreshSnappingProperties(origin, new List<Element>() { updatedGalrinix.FirstOrDefault() });
                        }
                    }, $"Updater HM: generate new settings by conditions on split trapeze hanger by min number of run was failed during alignment update for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.");
                }
            }

            // Checked again because properties may have been replaced in the split branch above.
            if (properties.MepIds.Any())
            {
                Transform transform = null;
                ExceptionsExtensions.RunUnsafe(() =>
                {
                    // Transform and stored settings are updated in one unsafe block. If the
                    // transform fails, the settings write is skipped too.
                    transform = hangerGeometry.GetNewAlignedDirectShapeTransform(origin);
                    hanger.SetHangerProperties(properties);
                }, $"Updater HM: retrieving of new transform was failed during alignment update for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.");
                // Goes through the lastHangerUpdated toggle, so a hanger already marked is not
                // moved; its mark is only cleared.
                if (transform != null)
                    TryUpdateHanger(hanger, transform);
            }
            else
            {
                // A hanger left with no GalriNix is deleted rather than kept floating.
                ExceptionsExtensions.RunUnsafe(() => hanger.Document.Delete(new List<ElementId>() { hanger.Id }),
                    $"Updater HM: removing of hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} was failed during alignment update.");
            }
        }

        /// <summary>
        /// Create hangers
        /// </summary>
        /// <param name="document">Hangers document</param>
        /// <param name="insertionPoints">Insertion points for hangers</param>
        /// <param name="galrinix">Galrinix which should be hanged</param>
        /// <param name="settingsPattern">Hanger settings pattern</param>
        internal void CreateHangerRun(Document document, List<XYZ> insertionPoints, IEnumerable<Element> galrinix,
            HangerSettings settingsPattern)
        {
            // Counts per-point failures so a single summary error is logged after the loop.
            var failedCount = 0;
            foreach (var point in insertionPoints)
            {
                // Each hanger gets its own clone, so snapping changes for one point do not leak
                // into the next.
                var properties = settingsPattern.Clone();

                // Only GalriNix with a straight location line take part in snapping. The hanger
                // category still comes from the first unfiltered MEP.
                var filteredGalrinix = galrinix.Where(mep => mep.GetLocationCurveLine() != null).ToList();

                var hangerManger = new HangerBuilderManager(document, null, properties);
                // The third argument increments failedCount when creation at this point fails, and
                // the loop goes on to the next point.
                ExceptionsExtensions.RunSafe(() =>
                {
                    ExceptionsExtensions.RunUnsafe(() => hangerManger.RefreshSnappingProperties(point, filteredGalrinix),
                    $"Updater HM: refresh snapping was failed during hanger's run creation for GalriNix {string.Join(", ", filteredGalrinix.Select(m => m?.Id.GetValue_Integer().ToString() ?? "null"))}.");
                    // Computed even if the snapping refresh above failed.
                    var transform = hangerManger.GetNewAlignedDirectShapeTransform(point);
                    HangerUtils.CreateHanger(document, properties, transform, galrinix.FirstOrDefault().GetCategory(), true);
                }, $"Updater HM: hanger creation on hanger's run creation was failed.", () => failedCount++);
            }
            if (failedCount > 0)
            {
                Log.Instance.Error($"Updater HM: {failedCount} hangers was failed to create on hanger's run creation (detailed info above).");
            }
        }

        /// <summary>
        /// Public variant of the same alternate-call toggle, kept on its own list so parameter
        /// updates do not interfere with geometry updates.
        /// </summary>
        public void tryModifyDirectShapeParameters(DirectShape hanger, Action<DirectShape> actionToModify)
        {
            if (!lastHangerParametersUpdated.Contains(hanger.Id.GetValue_Integer()))
            {
                actionToModify.Invoke(hanger);
                lastHangerParametersUpdated.Add(hanger.Id.GetValue_Integer());

                return;
            }
            lastHangerParametersUpdated.Remove(hanger.Id.GetValue_Integer());
        }

        /// <summary>
        /// Returns false when the hanger has no distributed spacing settings or its run cannot be
        /// gathered. It returns true once the hanger is skipped or the run has been handled,
        /// including when later steps fail or give no points.
        /// </summary>
        protected bool tryUpdateSpacingAndOffsets(DirectShape hanger, Element mep, IEnumerable<int> modifiedIds, List<int> hangersRunUpdated)
        {
            // Hangers that are deleted are always skipped. Hangers that were modified in this same
            // change are skipped unless a forced update is active.
            if (!hanger.IsValidObject || (modifiedIds.Contains(hanger.Id.GetValue_Integer()) && !ToForceRunUpdate))
                return true;

            // Read only after the validity check, since a deleted hanger cannot be queried.
            HangerSettings hangerSettings = hanger.GetHangerProperties();

            if (hangerSettings.SpacingAndOffsets == null || !hangerSettings.IsDistributed)
                return false;

            List<DirectShape> singleHangerRun = null;
            IEnumerable<Element> hangerRunGalrinix = null;


            HangerDocumentInfo documentInfo = HangerUtils.GetDocumentInfo(hanger, hangerSettings);

            ExceptionsExtensions.RunUnsafe(() =>
            {
                // The filter accepts every element, so the whole connected network around the MEP
                // is used.
                singleHangerRun = getSingleHangerRun(documentInfo, new Element[] { mep }, hangerSettings.HangerShape, m => true);

                hangerRunGalrinix = getAllHangersGalrinix(mep.Document, singleHangerRun);

            }, $"Updater HM: getting traversed hanger's run to update spacing and offsets was failed for MEP {mep?.Id.GetValue_Integer()} by Hanger {hanger?.Id.GetValue_Integer()}.");

            if (singleHangerRun == null || hangerRunGalrinix == null)
                return false;

            // Keyed by hanger id and holding each hanger's origin before the update, so the run
            // update can compare old and new positions.
            Dictionary<int, XYZ> oldHangersPositions = new Dictionary<int, XYZ>();

            foreach (DirectShape ds in singleHangerRun)
            {
                var transform = ds.ExtractHangerTransform();

                // A single hanger without a readable transform stops the whole run update.
                if (transform is null)
                {
                    return true;
                }

                oldHangersPositions.Add(ds.Id.GetValue_Integer(), transform.Origin);
            }

            List<(IHangerRun, List<XYZ>)> runsAndInsertionPoints = null;
            DirectShape hangerFromRun = null;
            ExceptionsExtensions.RunUnsafe(() => 
            {
                var pool = new MEPElementPool(mep.Document);
                var placer = new HangerPlacementOperator_DirectShape(new UIDocument(hanger.Document), mep.Document, pool);
                // A hanger that is not a single type is preferred, since its settings drive the
                // insertion point calculation. If all are single, the first hanger is used.
                hangerFromRun = singleHangerRun.FirstOrDefault(hr => !HangerModelUtils.IsSingleHangerType(hr.GetHangerProperties().ClassHangerType)) ?? singleHangerRun.FirstOrDefault();
                if (hangerFromRun != null)
                {
                    runsAndInsertionPoints = placer.GetInsertionPoints(hangerRunGalrinix.ToList(), hangerFromRun.GetHangerProperties(), documentInfo.GetRevitLinkTransform())
                        .GroupBy(runAndPoints =>
                        {
                            // Groups runs by how many parallel runs they carry: rack runs use
                            // their parallel count and other runs count as 1.
                            if (runAndPoints.Item1 is HangerRackRun hangerRackRun)
                                return hangerRackRun.ParallelRuns.Count;
                            else
                                return 1;
                        },
                        runAndPoints => runAndPoints,
                        (count, runAndPoints) => new
                        {
                            Count = count,
                            RunAndPoints = runAndPoints.OrderByDescending(r => r.Item1.StartCoord.DistanceTo(r.Item1.EndCoord)).ToList()
                        })
                        .OrderByDescending(rip => rip.Count)
                        .SelectMany(rip => rip.RunAndPoints)
                        .ToList();
                }
            }, $"Updater HM: calculation of new placement points for hanger's run {string.Join(", ", singleHangerRun.Select(h => h?.Id.GetValue_Integer().ToString() ?? "null"))} was failed.");

            // Also reached when the unsafe block above failed before assigning these values.
            if (hangerFromRun is null || runsAndInsertionPoints is null)
            {
                return true;
            }

            if (runsAndInsertionPoints.Count > 0)
            {
                ExceptionsExtensions.RunUnsafe(() =>
                {
                    // Only the first run in that order is used to reposition this hanger run.
                    var runAndPoints = runsAndInsertionPoints.First();
                    List<XYZ> insertionPoints = runAndPoints.Item2;
                    // Only straight run elements that wrap a Revit element are kept as the
                    // GalriNix for the updated run.
                    var galrinix = runAndPoints.Item1.RunElements.Where(re => Elements.FormTypes.IsStraight(re.Element_MEP.FormType)).Select(re => (re.Element_MEP as Element_MEP_Revit)?.Element).Where(element => element != null).ToList();

                    updateHangersRun(singleHangerRun, insertionPoints, galrinix, hangersRunUpdated, oldHangersPositions);
                }, $"Updater HM: update hanger's run placement by new spacing and offsets {string.Join(", ", singleHangerRun.Select(h => h?.Id.GetValue_Integer().ToString() ?? "null"))} was failed");
            }

            return true;
        }

        protected HangerUpdateResult updateHangersRun(IEnumerable<DirectShape> hangersRun, List<XYZ> insertionPoints, IEnumerable<Element> galrinix, List<int> hangersRunUpdated, Dictionary<int, XYZ> oldHangersPositions)
        {
            // ToList makes a new list, so changes the run update makes to the points do not reach
            // the caller's list.
            insertionPoints = insertionPoints.ToList();
            var generalHangerParams = new GlobalHangerSettingStoringUtils(false);
            // The placement mode for manually moved hangers comes from the global hanger settings
            // and is fixed for this manager.
            var manager = new HangerRunUpdateManager(this, generalHangerParams.GetSettings().ManuallyMovedHangersSettings.PlacementMode);
            return manager.UpdateHangerRun(hangersRun, insertionPoints, galrinix, hangersRunUpdated, oldHangersPositions);
        }

        /// <summary>
        /// Returns the given GalriNix plus everything reachable from them by traversal, without
        /// duplicates. Null inputs are dropped first.
        /// </summary>
        protected IEnumerable<Element> getTraversedGalrinix(Document document, IEnumerable<Element> galrinix, Func<Element, bool> filter)
        {
            // This sequence is lazy and is enumerated twice below, once for the ids and once for
            // the traversal.
            galrinix = galrinix.Where(q => q != null);

            var resultingMepIds = galrinix.Select(mep => mep.Id.GetValue_Integer()).ToList();

            foreach (var mep in galrinix)
            {
                var traversedMepIds = HangerAlignUtils.GetTraverseByMep(mep, lastTraverses, filter).Select(m => m.Id.GetValue_Integer());
                // Union keeps the input ids first and appends newly reached ids in the order they
                // are found. Example: inputs [1,2], where 1 reaches [2,3], give [1,2,3].
                resultingMepIds = resultingMepIds.Union(traversedMepIds).Distinct().ToList();
            }


            // Ids that no longer exist in the document come back as null elements.
            // getSingleHangerRun later drops null hangers but not null GalriNix.
            return resultingMepIds.Select(mepId => document.GetElement(ElementIdUtils.New(mepId))).ToList();
        }

        private List<DirectShape> getSingleHangerRun(HangerDocumentInfo documentInfo, IEnumerable<Element> galrinix, HangerTypes hangerShape, Func<Element, bool> filter)
        {
            // Expands in two steps. The first step collects GalriNix sharing a hanger with the input.
            // The second step traverses their connected network. The hangers on the result form
            // one run.
            return getGalrinixHangers(documentInfo, getTraversedGalrinix(documentInfo.MepDocument, getAllGalrinixGroup(documentInfo, galrinix, hangerShape), filter)).Where(h => h != null).ToList();
        }

        private static IEnumerable<DirectShape> getGalrinixHangers(HangerDocumentInfo documentInfo, IEnumerable<Element> galrinix)
        {
            // A hanger aligned to several GalriNix is returned only once. Ids that no longer resolve
            // to a DirectShape come back as null.
            return galrinix.SelectMany(mepInRun => HangerParametersUtils.GetAlignedProperties(mepInRun, documentInfo).AlignedDirectShapesUniqueId).Distinct().Select(hId => documentInfo.HangerDocument.GetElement(hId) as DirectShape);
        }

        private static IEnumerable<Element> getAllGalrinixGroup(HangerDocumentInfo documentInfo, IEnumerable<Element> galrinix, HangerTypes hangerShape)
        {
            // Hangers that no longer resolve are dropped before their MEP ids are read. Each MEP
            // id is resolved once.
            return getGalrinixHangers(documentInfo, galrinix).Select(hanger => hanger?.GetHangerProperties())
                .Where(h => h != null).SelectMany(h => h.MepIds).Distinct()
                .Select(mepId => MepUtils.GetMep(documentInfo.MepDocument, mepId)).ToList();
        }

        protected static IEnumerable<Element> getAllHangersGalrinix(Document document, IEnumerable<DirectShape> hangers)
        {
            // Takes the MEP ids from every hanger's settings, removes duplicates and resolves them
            // in the given document. Unlike getAllGalrinixGroup, it does not check for null
            // hangers.
            return hangers.SelectMany(hanger => hanger.GetHangerProperties().MepIds).Distinct()
                .Select(mepId => MepUtils.GetMep(document, mepId)).ToList();
        }
    }
}
