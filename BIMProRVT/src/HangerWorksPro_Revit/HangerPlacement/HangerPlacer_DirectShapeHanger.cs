/*
 * Places direct-shape hangers at given points along a run. PlaceHangers clones the settings for
 * each point, fills MepIds from the run's straights, reassigns them to that point through the link
 * transform, removes duplicates, and then calls PlaceHanger. PlaceHanger resolves the hanger and
 * MEP documents and refreshes snapping. It then takes one of two paths. A small multi-hanger is
 * split into one recursive call per MEP. Otherwise it builds an aligned transform, prunes the
 * stored direction data and creates one hanger. An error at one point is logged and the loop goes
 * on, so the result holds only the hangers that were created.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;
using HangerWorksPro.RunSplitting;
using BradeLia.Elements;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Logging;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using Galrinix;
using Galrinix.Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class HangerPlacer_DirectShapeHanger : HangerPlacer_Base
    {
        /// <summary>
        /// Template settings; PlaceHangers works on a Clone of it for each point instead of writing
        /// per-point MepIds into it.
        /// </summary>
        private HangerSettings hangerSettings;

        public HangerPlacer_DirectShapeHanger(HangerSettings _hangerSettings, Document _doc)
        {
            hangerSettings = _hangerSettings;
            doc = _doc;
        }

        /// <summary>
        /// Returns an empty list when properties.MepIds is empty. The recursive split call passes a
        /// one-element list and leaves runDirection at default, so the nested call skips direction
        /// pruning.
        /// </summary>
        internal static List<IPlacedHanger> PlaceHanger(Document doc, XYZ point, HangerSettings properties,
            List<Element> galrinix, Vector3 runDirection = default, bool toRefreshAttachment = false)
        {
            List<IPlacedHanger> placedHangers = new List<IPlacedHanger>();

            HangerDocumentInfo documentInfo = HangerUtils.GetDocumentInfo(doc, properties);
            var hangerManager = new DirectShapeControl.Geometry.Hangers.HangerBuilderManager(
                documentInfo.HangerDocument, null, properties);
            // Snapping is refreshed before the MepIds check, so it runs even when nothing ends up
            // placed.
            hangerManager.RefreshSnappingProperties(point, galrinix);
            if (properties.MepIds.Count == 0)
            {
                return placedHangers;
            }

            // A multi-hanger with no more GalriNix than the rule's minimum is split into single
            // hangers. Each MEP gets settings generated from the condition that matches its own
            // size.
            if (properties is MultiHangerSettings multiHangerSettings && multiHangerSettings.MepIds.Count <= multiHangerSettings.Rule.MinNumberOfRun)
            {
                // For MultiHanger settings optimization
                if (properties.MepIds.Count != galrinix.Count)
                {
                    // The elements are reloaded from the ids so that the loop goes over exactly
                    // the GalriNix the settings now refer to.
                    galrinix = properties.MepIds.Select(mepId => documentInfo.MepDocument.GetElement(mepId)).ToList();
                }
                foreach (var mep in galrinix)
                {
                    // Each MEP is matched on its own main primary size only. A MEP whose size fits
                    // no condition is skipped and yields no hanger.
                    var condition = multiHangerSettings.GetCorrectCondition(new List<MepSize> { MepUtils.GetMainPrimaryMepSize(mep) });
                    if (condition == null)
                    {
                        continue;
                    }
                    var generatedSettings = multiHangerSettings.GenerateNewSettingsByCondition(condition);
                    // The nested call receives the hanger document as its doc and places hangers
                    // for this one MEP with the generated settings.
                    placedHangers.AddRange(PlaceHanger(documentInfo.HangerDocument, point, generatedSettings, new List<Element> { mep }));
                }
            }
            else
            {
                // The transform may be null. Attachment is refreshed only when the caller asked
                // for it and a transform exists, but CreateHanger receives the transform either
                // way.
                var transform = hangerManager.GetNewAlignedDirectShapeTransform(point);
                if (toRefreshAttachment && transform != null)
                {
                    hangerManager.RefreshAttachmentProperties(documentInfo.HangerDocument, transform);
                }

                // Direction data for GalriNix no longer in MepIds is dropped. The first MEP's entry is
                // added only while removals happen, so when nothing is removed no entry is added
                // for it.
                if (runDirection != Vector3.Zero)
                {
                    // MepIds is known to be non-empty here because the empty case returned
                    // earlier.
                    var firstMep = documentInfo.MepDocument.GetElement(properties.MepIds.FirstOrDefault());
                    var firstCurve = firstMep.GetLocationCurveLine();
                    // A MEP without a straight location line falls back to runDirection for the
                    // comparison below.
                    var firstMepDirection = firstCurve?.Direction.AsVector3() ?? runDirection;
                    // Keys are copied into a list first, so entries can be removed from the
                    // dictionary during the loop without invalidating the enumeration.
                    var removingIds = properties.SpacingAndOffsets.DirectionData.Keys.ToList()
                        .Where(x => !properties.MepIds.Contains(x)).ToList();
                    foreach (var removingId in removingIds)
                    {
                        properties.SpacingAndOffsets.DirectionData.Remove(removingId);
                        if (!properties.SpacingAndOffsets.DirectionData.ContainsKey(firstMep.UniqueId))
                        {
                            properties.SpacingAndOffsets.DirectionData.Add(firstMep.UniqueId
                                , runDirection.IsAlmostEqualTo_Direction(firstMepDirection));
                        }
                    }

                    // Called after the pruning, so it works on the trimmed DirectionData.
                    HangerAlignUtils.UpdateDirectionInformation(documentInfo.MepDocument, properties, runDirection);
                }

                // galrinix.FirstOrDefault is dereferenced here, so this path needs at least one
                // element in galrinix.
                var hanger = new PlacedHangerDirectShape(HangerUtils.CreateHanger(documentInfo.HangerDocument,
                        properties, transform, galrinix.FirstOrDefault().GetCategory(), false),
                    point);
                placedHangers.Add(hanger);
            }

            return placedHangers;
        }

        internal override List<IPlacedHanger> PlaceHangers(IHangerRun run, List<XYZ> points)
        {
            List<IPlacedHanger> placedHangers = new List<IPlacedHanger>();

            HangerDocumentInfo documentInfo = HangerUtils.GetDocumentInfo(doc, hangerSettings);

            // bottoms is a deferred query. It is enumerated by GetLowestLevel and again at every
            // point, calling GetElement each time.
            var bottoms = run.Straights.Select(x => documentInfo.MepDocument.GetElement(x.Id));
            Level level = LevelUtils.GetLowestLevel(bottoms, documentInfo.MepDocument);

            foreach (var point in points)
            {
                try
                {
                    // Cloning at each point keeps one point's reassigned MepIds from carrying over
                    // into the next point.
                    var hangerSettingSingleRun = hangerSettings.Clone();
                    hangerSettingSingleRun.MepIds = bottoms.Select(e => e.UniqueId).ToList();
                    // Recomputes which GalriNix this point belongs to in the MEP document, applying
                    // the link transform. Duplicates it adds are removed on the next line.
                    HangerAlignUtils.UpdateSplittedAssignment(documentInfo.MepDocument, point, hangerSettingSingleRun, documentInfo.GetRevitLinkTransform());
                    hangerSettingSingleRun.MepIds = hangerSettingSingleRun.MepIds.Distinct().ToList();
                    // A point left with no MEP after reassignment is skipped without logging.
                    if (hangerSettingSingleRun.MepIds.Count > 0)
                    {
                        var galrinix = hangerSettingSingleRun.MepIds.Select(mepId => documentInfo.MepDocument.GetElement(mepId)).ToList();
                        // run.Direction is passed so that PlaceHanger prunes direction data;
                        // toRefreshAttachment keeps its default of false.
                        placedHangers.AddRange(PlaceHanger(
                            documentInfo.HangerDocument, point, hangerSettingSingleRun,
                            galrinix, run.Direction));
                    }
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }
            }

            return placedHangers;
        }
    }
}
