/*
 * Re-synchronises hangers after a batch of model changes, working from the MEP elements, floors,
 * levels, reference planes, link instances and hangers that were modified. Handle runs update and
 * then Clear, so the guard sets lastSplitUpdated, lastGalrinixUpdated and lastTraverses, along
 * with the run-update cache, last for one batch only. update first scans each existing modified
 * element for hangers with field-installed rod points or invalid snapping, and may stop there.
 * Otherwise it routes each element to an MEP, linked-MEP, hanger or host-element update. MEP
 * updates recurse between MEPs and the hangers they share, use the guard sets to visit each MEP
 * once, and then prune hanger ids the MEP no longer shares; split or combined trapeze tiers get
 * their MEP elements redistributed and reattached.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using DirectShapeControl.Attachment;
using DirectShapeControl.DirectDockablePane;
using DirectShapeControl.Extensions;
using DirectShapeControl.Init.FailureDefinitions;
using DirectShapeControl.Init.FailureProcessors;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils.HangerRunUpdate;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using BradeLia.Revit.Extensions;
using System.Linq;
using System.ComponentModel.Composition;
using Autodesk.Revit.UI.Selection;

namespace DirectShapeControl.Utils.Updaters.Managers.HangerManagers
{
    /// <summary>
    /// Exported under the HangerManager contract, so a MEF composition can supply it wherever
    /// HangerManagers are imported.
    /// </summary>
    [Export(typeof(HangerManager))]
    class HangedModifiedManager : HangerManager
    {
        public override int Order
        {
            get
            {
                return 2;
            }
        }

        public HangedModifiedManager()
        {
        }

        /// <summary>
        /// Clear sits in the finally block, so the per-batch guard sets and caches are reset
        /// whether update succeeds or throws; the exception itself still reaches the caller.
        /// </summary>
        public override void Handle(UpdaterData data)
        {
            try
            {
                update(data);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Clear();
            }
        }

        /// <summary>
        /// Starts the recursion with an empty hangersRunUpdated list. The guard sets are emptied
        /// only by Clear, so a caller outside Handle that skips Clear will find MEPs from an
        /// earlier call silently skipped.
        /// </summary>
        public void UpdateHangersByMep(Element mep, IEnumerable<int> modifiedIds, HangerDocumentInfo documentInfo)
        {
            updateHangersByMep(mep, modifiedIds, new List<int>(), documentInfo);
        }

        /// <summary>
        /// lastHangerUpdated is not reset here, so its entries outlive the batch; update removes an
        /// id only when its element no longer exists.
        /// </summary>
        public void Clear()
        {
            HangerRunUpdateManager.CleanCache();
            lastSplitUpdated.Clear();
            lastGalrinixUpdated.Clear();
            lastTraverses.Clear();
        }

        #region Private methods

        private void update(UpdaterData data)
        {
            Document document = data.GetDocument();
            var modifiedIds = data.GetModifiedElementIds();
            // Integer copies of the ids are used for Contains checks during the recursion, where
            // hanger and MEP ids are compared as integers.
            var integerModifiedIds = modifiedIds.Select(id => id.GetValue_Integer()).ToList();

            var installedHangers = new List<DirectShape>();
            var invalidSnappedGalrinixHangers = new List<DirectShape>();

            // First pass, read-only: it only gathers hangers into the two lists, so the failure
            // check below can stop the batch before anything is modified.
            foreach (var id in modifiedIds)
            {
                var element = document.GetElement(id);
                if (element != null)
                {
                    ExceptionsExtensions.RunSafe(() => CheckFieldPointsStatus(element, data, installedHangers, invalidSnappedGalrinixHangers), $"Updater HMM: field points status was failed to check for {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
                }
            }

            // When field-installed hangers were found, the failure controller is given a callback
            // that resets their matching rod points to "None". If ProcessFailure returns true, the
            // whole update stops here, including the pane refresh at the end.
            if (installedHangers.Any() && FailureController.GetFailureController(FailureTypes.INSTALLED_FIELD_POINTS)
                .ProcessFailure(document, () =>
                {
                    foreach (var hanger in installedHangers)
                    {
                        changePointStatus(hanger, "None");
                    }
                }))
            {
                return;
            }

            // The processor receives every modified id and the updater data, not only the
            // offending hangers, and runs before any hanger is updated in the second pass.
            if (invalidSnappedGalrinixHangers.Any())
            {
                new InvalidSnappedHangersProcessor(document,
                        invalidSnappedGalrinixHangers,
                        modifiedIds.ToList(),
                        data)
                    .Run();
            }

            // Second pass: each modified element is routed by kind, and each route is wrapped
            // separately so one failing element is reported with its id without blocking the rest.
            foreach (var id in modifiedIds)
            {
                var element = document.GetElement(id);
                if (element != null)
                {
                    if (MepFilter.GetInstance(MepSystemShape.ANY)
                    .AllowElement(element))
                    {
                        // A fresh HangerDocumentInfo is built from the element's own document for
                        // each MEP, so host MEPs are treated as unlinked.
                        ExceptionsExtensions.RunSafe(() => UpdateHangersByMep(element, integerModifiedIds, new HangerDocumentInfo(element.Document)),
                        $"Updater HMM: Update hangers on the pipe {element?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
                    }
                    else if (element is RevitLinkInstance linkInstance)
                    {
                        // The link instance stores aligned models keyed by MEP UniqueId in the
                        // linked document; elements missing from that document are dropped before
                        // the update.
                        LinkedAlignedModel linkedAlignedModel =
                            HangerParametersUtils.GetLinkedAlignedProperties(linkInstance);
                        if (linkedAlignedModel.AlignedModels.Keys.Count > 0)
                        {
                            Document linkDocument = linkInstance.GetLinkDocument();
                            var galrinix = linkedAlignedModel.AlignedModels.Keys.Select(mepId => linkDocument.GetElement(mepId))
                                .Where(e => e != null).ToList();
                            // The ids of these linked MEPs are passed as the modified set, so
                            // recursion for a link compares against them instead of the host batch
                            // ids.
                            var integerMepIds = galrinix.Select(e => e.Id.GetValue_Integer()).ToList();
                            foreach (Element mep1 in galrinix)
                            {
                                ExceptionsExtensions.RunSafe(() => UpdateHangersByMep(mep1, integerMepIds,
                                    new HangerDocumentInfo(linkInstance.Document, linkDocument, linkInstance)),
                                    $"Updater HMM: Update hangers on the linked element {mep1?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");
                            }
                        }
                    }
                    else
                    {
                        // A hanger whose hanger parameter changed first has its MEPs re-spread
                        // over split or combined tiers, then goes straight to TryUpdateHanger,
                        // bypassing updateHanger and so its type-change processing and
                        // SnappingRequireUpdate flag.
                        if (isHangerParameterChanged(element, data) && element is DirectShape directShape && directShape.IsHanger())
                        {
                            ExceptionsExtensions.RunSafe(() => UpdateGalrinixAttachmentOnSplitCombine(directShape), $"Updater HMM: Split/Combine tiers was failed for hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}");

                            TryUpdateHanger(directShape);
                        }
                        else
                        {
                            ExceptionsExtensions.RunSafe(() => updateElement(element), $"Updater HMM: Update of {element?.Id.GetValue_Integer().ToString() ?? "null"} element was failed.");
                        }
                    }
                }
                else
                {
                    // A deleted element is dropped from lastHangerUpdated; this is the only place
                    // in this class where that set shrinks.
                    if (lastHangerUpdated.Contains(id.GetValue_Integer()))
                    {
                        lastHangerUpdated.Remove(id.GetValue_Integer());
                    }
                }
            }

            // Refreshes the dockable pane for whatever is currently selected, after all updates of
            // the batch.
            DirectHangerDockablePaneUtils.UpdateDockablePane(new UIApplication(document.Application), new UIDocument(document).Selection.GetElementIds().ToList(), false);
        }

        /// <summary>
        /// Fills installedHangers and invalidSnappedGalrinixHangers without changing anything.
        /// Duplicates are possible when one hanger is reached through several elements.
        /// </summary>
        private void CheckFieldPointsStatus(Element element, UpdaterData data, List<DirectShape> installedHangers, List<DirectShape> invalidSnappedGalrinixHangers)
        {
            // The filter is built with a second argument of true here, unlike the second pass, and
            // only geometry changes count, so parameter-only edits of an MEP do not trigger the
            // check.
            if (MepFilter.GetInstance(MepSystemShape.ANY, true)
                    .AllowElement(element) && data.IsChangeTriggered(element.Id, Element.GetChangeTypeGeometry()))
            {
                ExceptionsExtensions.RunSafe(() =>
                {
                    AlignedModel alignedModel = HangerParametersUtils.GetAlignedProperties(element, new HangerDocumentInfo(element.Document));

                    if (alignedModel != null)
                    {
                        foreach (DirectShape hanger in alignedModel.AlignedDirectShapesUniqueId
                        .Select(hId => element.Document.GetElement(hId) as DirectShape)
                        .Where(h => h != null))
                        {
                            ExceptionsExtensions.RunSafe(() =>
                            {
                                if (isFieldInstalledStatus(hanger))
                                {
                                    installedHangers.Add(hanger);
                                }

                                // The hanger is tested against a one-item list holding just this
                                // MEP's main primary size, not the sizes of all its MEPs.
                                if (InvalidSnappedHangersProcessor.HasWrongCondition(hanger, new List<MepSize> { element.GetMainPrimaryMepSize() }))
                                {
                                    invalidSnappedGalrinixHangers.Add(hanger);
                                }
                            }, $"Updater HMM: check point fields status was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} of MEP {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
                        }
                    }

                }, $"Updater HMM: check point fields status was failed for MEP {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
            }
            else
            {
                // A changed hanger is checked only for field-installed points; the invalid-snap
                // test applies only to hangers reached through a geometry-changed MEP.
                if (isHangerParameterChanged(element, data) && element is DirectShape directShape && directShape.IsHanger())
                {
                    ExceptionsExtensions.RunSafe(() =>
                    {
                        if (isFieldInstalledStatus(directShape))
                        {
                            installedHangers.Add(directShape);
                        }
                    }, $"Updater HMM: check point fields status was failed for hanger {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
                    return;
                }

                ExceptionsExtensions.RunSafe(() =>
                {
                    // A change to a floor, level, reference plane or link instance can affect any
                    // hanger, so every hanger in the document is checked, each wrapped separately
                    // so one bad hanger does not stop the scan.
                    if (element is Floor ||
                  element is Level ||
                  element is ReferencePlane ||
                  element is RevitLinkInstance)
                    {
                        foreach (DirectShape hanger in HangerUtils.GetAllDirectShapeHangers(element.Document))
                        {
                            ExceptionsExtensions.RunSafe(() =>
                            {
                                if (isFieldInstalledStatus(hanger))
                                {
                                    installedHangers.Add(hanger);
                                }
                            }, $"Updater HMM: check point fields status was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} of element {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
                        }
                    }
                    else
                    {
                        // Any other DirectShape is checked for field-installed points directly,
                        // whether or not it is a hanger.
                        if (element is DirectShape hangerShape && isFieldInstalledStatus(hangerShape))
                        {
                            installedHangers.Add(hangerShape);
                        }
                    }
                }, $"Updater HMM: check point fields status was failed for element {element?.Id.GetValue_Integer().ToString() ?? "null"}.");
            }
        }

        /// <summary>
        /// Only trapeze settings are handled, and nothing happens without a hanger transform.
        /// Combined tiers are attached first, then split groups are redistributed, and after that
        /// the non-combined tiers are reattached.
        /// </summary>
        private void UpdateGalrinixAttachmentOnSplitCombine(DirectShape hanger)
        {
            if (HangerParametersUtils.GetHangerProperties(hanger) is TrapezeHangerSettings trapezeHangerSettings)
            {
                Transform transform = hanger.ExtractHangerTransform();

                if (transform == null)
                {
                    return;
                }

                if (trapezeHangerSettings.Trapezes.Any(t => t.TierCombineInfo.IsCombined))
                {
                    UpdateGalrinixAttachmentCombined(hanger.Document, trapezeHangerSettings, transform);
                }

                if (trapezeHangerSettings.Trapezes.Any(t => t.TierSplitInfo.IsSplit))
                {
                    UpdateGalrinixAttachmentSplit(hanger.Document, trapezeHangerSettings, transform);
                }
            }
        }

        private void UpdateGalrinixAttachmentCombined(Document document, TrapezeHangerSettings trapezeHangerSettings, Transform transform)
        {
            // The offset is cumulative in list order over all trapezes, combined or not. With
            // offsets 10, 5 and 3 and only the second trapeze combined, its tier line is built at
            // height 15.
            double heightOffset = 0;

            foreach (TrapezeModel trapeze in trapezeHangerSettings.Trapezes)
            {
                heightOffset += trapeze.Offset;

                if (trapeze.TierCombineInfo.IsCombined)
                {
                    Line line = trapeze.GetTierLine(heightOffset, trapezeHangerSettings, transform);
                    TrapezeHangerTierUtils.AttachGalrinixToTier(document, trapeze, line, trapezeHangerSettings.IncludeInsulation.GetValueOrDefault());
                }
            }
        }

        private void UpdateGalrinixAttachmentSplit(Document document, TrapezeHangerSettings trapezeHangerSettings, Transform transform)
        {
            // The offsets are keyed by TierName and looked up for every non-combined trapeze in
            // the final loop.
            var offsets = trapezeHangerSettings.GetTrapezesOffsets();

            // Split trapezes sharing a SplitTier form one group, sorted by TierName, so tier order
            // within a group is alphabetical rather than the settings order.
            var splitTiersGroups = trapezeHangerSettings.Trapezes
                .Where(t => t.TierSplitInfo.IsSplit)
                .GroupBy(
                    t => t.TierSplitInfo.SplitTier,
                    (_, tiersGroup) => tiersGroup.OrderBy(t => t.TierName).ToList());

            // The smallest total channel height of all trapezes is the spacing tolerance for
            // grouping MEPs. Min cannot see an empty list here, because at least one trapeze is
            // split when this runs.
            double minTierHeight = trapezeHangerSettings.Trapezes.Min(t => t.GetTotalChannelHeight());

            foreach (List<TrapezeModel> tiers in splitTiersGroups)
            {

                // The group's MEP set comes from its first tier by name only; ids that no longer
                // resolve in the document are dropped.
                var galrinix = tiers.First().MepIds.Select(document.GetElement)
                    .Where(mep => mep != null)
                    .ToList();

                var groupedGalrinix = galrinix.GroupGalrinixBySpacing(includeInsulation: trapezeHangerSettings.IncludeInsulation.GetValueOrDefault(), tolerance: minTierHeight);

                DistributeGalrinixBetweenSplitTiers(groupedGalrinix, tiers);
            }

            // Combined tiers are skipped here because UpdateGalrinixAttachmentCombined already
            // attached them. Offsets are looked up by TierName, so every trapeze needs an entry.
            foreach (var trapeze in trapezeHangerSettings.Trapezes)
            {
                if (trapeze.TierCombineInfo.IsCombined) continue;

                Line line = trapeze.GetTierLine(offsets[trapeze.TierName], trapezeHangerSettings, transform);
                TrapezeHangerTierUtils.AttachGalrinixToTier(document, trapeze, line, trapezeHangerSettings.IncludeInsulation.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Assigns spacing groups to tiers in order and balances any shortfall or surplus. With
        /// groups [a,b],[c] and three tiers, tier 0 gets [a,b] and tier 1 gets [c]; tier 2 then
        /// takes b from tier 0, giving [a],[c],[b]. With groups [a],[b],[c] and two tiers, the last
        /// tier ends as [c,b].
        /// </summary>
        private void DistributeGalrinixBetweenSplitTiers(List<List<Element>> groupedGalrinix, List<TrapezeModel> tiersGroup)
        {
            // Tiers that currently hold more than one MEP, in assignment order; only these can
            // donate an MEP to a tier left without a group.
            List<TrapezeModel> trapezes = new List<TrapezeModel>();

            for (int i = 0; i < tiersGroup.Count; i++)
            {
                TrapezeModel trapeze = tiersGroup[i];

                // If there are more tiers than groups, the tier takes the last MEP id of the most
                // recent donor. A donor that falls to one MEP is no longer offered; when no donor
                // remains, the tier keeps its previous MepIds unchanged.
                if (i > groupedGalrinix.Count - 1 && trapezes.Count > 0)
                {
                    TrapezeModel lastTrapeze = trapezes[trapezes.Count - 1];
                    var lastMep = lastTrapeze.MepIds.Last();

                    trapeze.MepIds = new List<string> { lastMep };

                    var updatedGalrinix = lastTrapeze.MepIds.ToList();
                    updatedGalrinix.Remove(lastMep);
                    lastTrapeze.MepIds = updatedGalrinix;

                    if (lastTrapeze.MepIds.Count() == 1)
                    {
                        trapezes.Remove(lastTrapeze);
                    }
                    continue;
                }

                if (i < groupedGalrinix.Count)
                {
                    trapeze.MepIds = groupedGalrinix[i]
                        .Select(m => m.UniqueId)
                        .ToList();

                    if (trapeze.MepIds.Count() > 1)
                    {
                        trapezes.Add(trapeze);
                    }
                }
            }

            var shiftedTrapeze = tiersGroup.LastOrDefault();

            // If there are more groups than tiers, every leftover group is merged into the last
            // tier ahead of its own ids; Union removes duplicates.
            if (tiersGroup.Count < groupedGalrinix.Count && shiftedTrapeze != null)
            {
                shiftedTrapeze.MepIds = new List<string>(groupedGalrinix.Skip(tiersGroup.Count).SelectMany(galrinix => galrinix.Select(mep => mep.UniqueId)).Union(shiftedTrapeze.MepIds));
            }
        }

        /// <summary>
        /// Floors and levels update hangers in automatic attachment mode, while reference planes
        /// and link instances update only hangers attached to that element by UniqueId. Of other
        /// elements, only hanger DirectShapes are updated; everything else is ignored.
        /// </summary>
        private void updateElement(Element element)
        {
            if (element is Floor ||
                element is Level)
            {
                updateHangersInAutoMode(element.Document);
                return;
            }

            if (element is ReferencePlane ||
                element is RevitLinkInstance)
            {
                updateHangersAttachedToElement(element);
                return;
            }

            if (!(element is DirectShape directShape))
            {
                return;
            }

            if (directShape.IsHanger())
            {
                updateHanger(directShape);
            }
        }

        private void updateHangersInAutoMode(Document document)
        {
            updateHangersByCondition(document, (properties) =>
            {
                // The condition reads the rod attachment type and target id of each hanger's
                // settings to decide whether attachment is automatic.
                return Attachable.IsAutomatic(properties.RodAttachmentSettings.Type, properties.RodAttachmentSettings.AttachedToUniqueId);
            });
        }

        private void updateHangersAttachedToElement(Element element)
        {
            updateHangersByCondition(element.Document, (properties) =>
            {
                // Matches on UniqueId, so only hangers whose rods are attached to exactly this
                // element are updated.
                return properties.RodAttachmentSettings.AttachedToUniqueId.Equals(element.UniqueId);
            });
        }

        /// <summary>
        /// Loads the settings of every hanger in the document and runs TryUpdateHanger on those
        /// that pass the condition.
        /// </summary>
        private void updateHangersByCondition(Document document, Func<HangerSettings, bool> condition)
        {
            foreach (DirectShape hanger in HangerUtils.GetAllDirectShapeHangers(document))
            {
                HangerSettings properties = HangerParametersUtils.GetHangerProperties(hanger);

                if (condition(properties))
                {
                    TryUpdateHanger(hanger);
                }
            }
        }

        private void updateHanger(DirectShape hanger)
        {
            HangerSettings hangerProps = HangerParametersUtils.GetHangerProperties(hanger);
            HangerDocumentInfo documentInfo = hanger.GetDocumentInfo(hangerProps);

            // Type-change processing and split reassignment run only for hangers not already in
            // lastHangerUpdated; the rest of the method runs for every hanger.
            if (!lastHangerUpdated.Contains(hanger.Id.GetValue_Integer()))
            {
                DirectShapeHangerTypeUtils.ProcessRevitTypeChange(hanger);

                // A failure in split assignment is logged, and the hanger is still updated below.
                ExceptionsExtensions.RunUnsafe(() => HangerAlignUtils.UpdateSplittedAssignment(documentInfo.MepDocument, hanger.ExtractHangerTransform().Origin, hangerProps, documentInfo.GetRevitLinkTransform())
                , $"Updater HMM: updated splitted assignment was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.");
            }

            // hangerProps, which was also passed to UpdateSplittedAssignment, is written back with
            // the flag set, so any change that call made to the object is stored too.
            hangerProps.SnappingRequireUpdate = true;

            HangerParametersUtils.SetHangerProperties(hanger, hangerProps);

            TryUpdateHanger(hanger);
        }

        /// <summary>
        /// lastGalrinixUpdated breaks the recursion. Each element is processed at most once per change,
        /// even though updateHanger(hanger, ...) calls back into this method for sibling elements.
        /// </summary>
        private void updateHangersByMep(Element mep, IEnumerable<int> modifiedIds, List<int> hangersRunUpdated, HangerDocumentInfo documentInfo)
        {
            if (lastGalrinixUpdated.Contains(mep.Id.GetValue_Integer()))
            {
                return;
            }

            lastGalrinixUpdated.Add(mep.Id.GetValue_Integer());

            // The id list is read once, but the Select is lazy, so each of the two loops below
            // resolves the hangers again; a hanger deleted by the first loop yields null in the
            // second and is skipped.
            IEnumerable<DirectShape> hangers = HangerParametersUtils.GetAlignedProperties(mep, documentInfo)
                .AlignedDirectShapesUniqueId
                .Select(hId => documentInfo.HangerDocument.GetElement(hId) as DirectShape)
                .Where(h => h != null);

            foreach (var hanger in hangers)
            {
                // Split and condition refresh happens at most once per hanger per batch through
                // lastSplitUpdated, and never for hangers already in lastHangerUpdated.
                if (!lastHangerUpdated.Contains(hanger.Id.GetValue_Integer()) && !lastSplitUpdated.Contains(hanger.Id.GetValue_Integer()))
                {
                    lastSplitUpdated.Add(hanger.Id.GetValue_Integer());
                    ExceptionsExtensions.RunSafe(() => UpdateSplitAndConditionSettings(hanger), $"Updater HMM: Check to updated hanger's split assignment was failed for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.");
                }
            }

            var failedHangers = new List<int>();
            foreach (DirectShape hanger in hangers)
            {
                // ToForceRunUpdate lets hangers already in lastHangerUpdated be processed again.
                // Each hanger first recurses to its other MEPs, then falls back to alignment at
                // its origin when the spacing-and-offset update returns false.
                if (!lastHangerUpdated.Contains(hanger.Id.GetValue_Integer()) || ToForceRunUpdate)
                {
                    ExceptionsExtensions.RunSafe(() =>
                    {
                        updateHanger(hanger, modifiedIds, hangersRunUpdated);

                        if (!tryUpdateSpacingAndOffsets(hanger, mep, modifiedIds, hangersRunUpdated))
                        {
                            UpdateHangerAlignmentByGalrinix(hanger, hanger.ExtractHangerTransform().Origin);
                        }
                    }, $"Updater HMM: Updater hanger's run, spacing and offsets options was failed by {hanger?.Id.GetValue_Integer().ToString() ?? "null"}.",
                () =>
                {
                    if (hanger != null)
                    {
                        if (!lastHangerUpdated.Contains(hanger.Id.GetValue_Integer()))
                        {
                            lastHangerUpdated.Add(hanger.Id.GetValue_Integer());
                        }
                        failedHangers.Add(hanger.Id.GetValue_Integer());
                    }
                });
                }
            }

            // Runs after all hangers, so links broken during this MEP's updates are pruned against
            // the current hanger settings.
            cleanMepFromDeletedHangers(mep, failedHangers, documentInfo);
        }

        private void UpdateSplitAndConditionSettings(DirectShape hanger)
        {
            HangerSettings properties = HangerParametersUtils.GetHangerProperties(hanger);
            HangerDocumentInfo documentInfo = hanger.GetDocumentInfo(properties);

            // Snapshots of the MEP ids and direction keys are taken before the refresh and
            // compared afterwards to decide whether the settings must be saved.
            List<string> mepIds = properties.MepIds.ToList();
            List<string> directionMepIds = properties.SpacingAndOffsets.DirectionData.Keys.ToList();

            // Split reassignment is skipped when the hanger has no transform origin; lastTraverses
            // is shared across the batch and emptied by Clear.
            if (hanger.ExtractHangerTransform()?.Origin != null)
            {
                HangerAlignUtils.UpdateSplittedAssignment(documentInfo.MepDocument, hanger.ExtractHangerTransform().Origin, properties, documentInfo.GetRevitLinkTransform(), lastTraverses);
            }

            ExceptionsExtensions.RunSafe(() =>
            {
                // Conditions are refreshed from the hanger's MEP ids resolved in the MEP document,
                // which is the linked document for linked hangers.
                properties = hanger.RefreshConditionsSettings(properties, properties.MepIds.Select(mId => documentInfo.MepDocument.GetElement(mId)).ToList());

                // The comparison works on id sets: [a,b] becoming [b,a] is not saved, while [a,b]
                // becoming [a,c] is. Changes that leave both sets the same are not written by this
                // method.
                if (mepIds.Count != properties.MepIds.Count ||
                    !mepIds.All(properties.MepIds.Contains) ||
                    directionMepIds.Count != properties.SpacingAndOffsets.DirectionData.Count ||
                    !directionMepIds.All(properties.SpacingAndOffsets.DirectionData.ContainsKey))
                {
                    HangerParametersUtils.SetHangerProperties(hanger, properties);
                }
            }, $"Updater HMM: Refresh consitions settings was failed for {hanger?.Id.GetValue_Integer().ToString() ?? "null"}");
        }

        private void cleanMepFromDeletedHangers(Element mep, List<int> failedHangers, HangerDocumentInfo documentInfo)
        {
            AlignedModel mepProperties = HangerParametersUtils.GetAlignedProperties(mep, documentInfo);

            var deletedHangers = mepProperties.AlignedDirectShapesUniqueId
                .Where(hId =>
                {
                    DirectShape hanger = documentInfo.HangerDocument.GetElement(hId) as DirectShape;
                    // && binds tighter than ||, so an id is dropped if the hanger no longer
                    // exists, or if it did not fail and its settings no longer list this MEP. A
                    // failed hanger is kept even when it no longer lists the MEP.
                    return hanger == null ||
                    !failedHangers.Contains(hanger.Id.GetValue_Integer()) &&
                    !HangerParametersUtils.GetHangerProperties(hanger).MepIds.Contains(mep.UniqueId);
                })
                .ToList();

            // Writes only when something was removed. For a linked MEP, the aligned model is
            // stored on the link instance under the MEP UniqueId, added or replaced; otherwise it
            // is stored on the MEP itself.
            if (deletedHangers.Any())
            {
                var list = mepProperties.AlignedDirectShapesUniqueId.ToList();
                list.RemoveAll(mId => deletedHangers.Contains(mId));
                mepProperties.AlignedDirectShapesUniqueId = list;

                if (documentInfo.IsLinked)
                {
                    LinkedAlignedModel linkedAlignedModel = HangerParametersUtils.GetLinkedAlignedProperties(documentInfo.LinkInstance);

                    if (!linkedAlignedModel.AlignedModels.ContainsKey(mep.UniqueId))
                    {
                        linkedAlignedModel.AlignedModels.Add(mep.UniqueId, mepProperties);
                    }
                    else
                    {
                        linkedAlignedModel.AlignedModels[mep.UniqueId] = mepProperties;
                    }

                    HangerParametersUtils.SetLinkedAlignedProperties(documentInfo.LinkInstance, linkedAlignedModel);
                }
                else
                {
                    HangerParametersUtils.SetAlignedProperties(mep, mepProperties);
                }
            }
        }

        /// <summary>
        /// A hanger that was itself modified is not used to recurse. The Where clause skips
        /// elements that GetMep could not find.
        /// </summary>
        private void updateHanger(DirectShape hanger, IEnumerable<int> modifiedIds, List<int> hangersRunUpdated)
        {
            if (modifiedIds.Contains(hanger.Id.GetValue_Integer()))
            {
                return;
            }

            HangerSettings hangerProps = HangerParametersUtils.GetHangerProperties(hanger);
            HangerDocumentInfo documentInfo = hanger.GetDocumentInfo(hangerProps);

            foreach (Element mepToUpdate in hangerProps.MepIds
                .Select(pId => MepUtils.GetMep(documentInfo.MepDocument, pId))
                .Where(mep => mep != null && !lastGalrinixUpdated.Contains(mep.Id.GetValue_Integer()))
                .ToList())
            {
                // Checked again inside the loop because the list was built up front, and an
                // earlier recursive call in this loop may already have processed a later MEP.
                if (!lastGalrinixUpdated.Contains(mepToUpdate.Id.GetValue_Integer()))
                {
                    ExceptionsExtensions.RunSafe(() => updateHangersByMep(mepToUpdate, modifiedIds, hangersRunUpdated, documentInfo), $"Updater HMM: update hangers for MEP (recursively) {mepToUpdate.Id.GetValue_Integer()} was failed.");
                }
            }
        }

        /// <summary>
        /// True when any rod point has the status "Field Installed", matched case-insensitively; a
        /// null shape or missing point data gives false.
        /// </summary>
        private bool isFieldInstalledStatus(DirectShape directShape)
        {
            if (directShape == null)
            {
                return false;
            }

            var points = HangerParametersUtils.GetRodsPointData(directShape);
            if (points == null)
            {
                return false;
            }
            return points.Any(p => string.Equals(p.Status, "Field Installed", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Replaces only statuses equal to "Field Installed" (ignoring case) and leaves the other
        /// points as they are.
        /// </summary>
        private void changePointStatus(DirectShape directShape, string status)
        {
            if (directShape == null)
            {
                return;
            }

            var points = HangerParametersUtils.GetRodsPointData(directShape);

            if (points != null)
            {
                foreach (PointData p in points)
                {
                    if (string.Equals(p.Status, "Field Installed", StringComparison.OrdinalIgnoreCase))
                    {
                        p.Status = status;
                    }
                }

                // The point list is written back whenever it is non-empty, even if no point
                // matched.
                if (points.Count > 0)
                {
                    HangerParametersUtils.SetRodsPointData(directShape, points);
                }
            }
        }
        #endregion


    }
}
