/*
 * Applies the hanger settings edited in the dockable pane to every selected DirectShape hanger
 * inside one transaction, then reports the counts, resets a global flag and refreshes the pane.
 * For each shape the stored settings are read first, and the pane's values are compared with them
 * to decide whether snapping must be recomputed. The merged settings are written back, and angled
 * elbows are realigned when their evaluation changed. SetChangesByDockablePanelValue sets a stored
 * flag to true before the transaction and back to false after the results are logged.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.DirectDockablePane;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Maths;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using Galrinix.Revit;
using System;
using System.Linq;

namespace DirectShapeControl.DirectDockablePane.Events
{
    /// <summary>
    /// Revit calls Execute in an API context when the external event bound to this handler is
    /// raised, so it is allowed to open transactions.
    /// </summary>
    public class SetDirectHangerParamsEvent : IExternalEventHandler
    {

        public void Execute(UIApplication app)
        {
            var selectedElementIds = app.ActiveUIDocument?.Selection.GetElementIds();

            var doc = app.ActiveUIDocument.Document;
            // The Select is lazy, so GetElement runs when the loop inside the transaction
            // enumerates it. Ids that are not DirectShapes map to null and are skipped there.
            var directShapes = selectedElementIds?.Select(sId => doc.GetElement(sId) as DirectShape);

            // This is null only when there was no active UI document or selection.
            if (directShapes == null)
            {
                return;
            }

            var settingsInfo = new ApplySettingsInfo();

            // The flag is saved as true before the transaction starts and saved again as false
            // only after the result report, so it brackets every write below.
            SetChangesByDockablePanelValue(true);

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                foreach (var directShape in directShapes)
                {
                    if (null == directShape)
                    {
                        continue;
                    }

                    var directShapeIdInt = directShape.Id.GetValue_Integer();

                    // If GetHangerProperties throws, RunSafe catches it and oldSettings stays
                    // null. The shape is then counted as an error instead of being processed.
                    var oldSettings = default(HangerSettings);

                    ExceptionsExtensions.RunSafe(() =>
                    {
                        oldSettings = HangerParametersUtils.GetHangerProperties(directShape);
                    }, $"SDHP event: GetHangerProperties was failed for the hanger {directShapeIdInt}.");

                    if (oldSettings == null || !ProcessProperties(directShape, doc, oldSettings))
                    {
                        settingsInfo.Error++;
                        settingsInfo.ErrorIds.Add(directShapeIdInt);

                        continue;
                    }

                    // This runs only after the new settings were written, because it reads them
                    // back from the shape and compares them with oldSettings. Its own failures are
                    // caught inside, so the shape still counts as a success.
                    RefreshAngledElbowAlignment(directShape, doc, oldSettings);

                    settingsInfo.Success++;
                    settingsInfo.SuccessIds.Add(directShapeIdInt);
                }

                // The cache is applied once, after all shapes, and still inside the same
                // transaction.
                HangerSettingsCache.Instance(app.ActiveUIDocument.Document).ApplyCache();
            }, Constants.Transactions.SET_PARAMETERS_VALUES);

            // The report is wrapped in RunSafe, so a failure in it cannot stop the flag reset or
            // the pane refresh below.
            ExceptionsExtensions.RunSafe(() =>
            {
                using (new ResultTracker(new ApplySettingsEventHandler("Apply Hanger Settings", doc.Title, doc.Application.VersionNumber,
                    BradeLiaProducts.ApplicationProduct, settingsInfo)))
                {
                    Log.Instance.Info("SDHP event: Apply Hanger Settings was finished.");
                }
            });

            SetChangesByDockablePanelValue(false);

            // selectedElementIds cannot be null here, because a null selection returned at the
            // directShapes check.
            DirectHangerDockablePaneUtils.UpdateDockablePane(app, selectedElementIds.ToList());
        }

        public string GetName()
        {
            return "Direct Set Parameters External Event";
        }

        /// <summary>
        /// Realigns only radius-style hangers whose position is evaluated, and only when the elbow
        /// evaluation or IsPositionEvaluated differs from the old settings. For example, old 0.5
        /// and new 0.7 triggers the realignment, while 0.5 and 0.5 with the same flag returns
        /// early. The comparison is exact double equality.
        /// </summary>
        private void RefreshAngledElbowAlignment(DirectShape directShape, Document document, HangerSettings oldSettings)
        {
            Action action = () =>
            {
                var newSettings = directShape.GetHangerProperties();

                if (newSettings.IsRadius != true || newSettings.IsPositionEvaluated != true) return;

                double oldSettingsElbowEvaluation = oldSettings?.ElbowEvaluation ?? 0.5;

                if (newSettings.ElbowEvaluation == oldSettingsElbowEvaluation &&
                    newSettings.IsPositionEvaluated == oldSettings.IsPositionEvaluated)
                {
                    return;
                }

                // Each MEP id is resolved in the MEP document that GetDocumentInfo returns for
                // these settings. Ids that resolve to nothing are dropped, and if none remain
                // there is nothing to align to.
                var documentInfo = directShape.GetDocumentInfo(newSettings);

                var mepElements = newSettings.MepIds.Select(id => MepUtils.GetMep(
                    documentInfo.MepDocument, id))
                    .Where(m => m != null)
                    .ToList();

                if (!mepElements.Any())
                {
                    return;
                }

                var transform = directShape.ExtractHangerTransform();

                if (null == transform)
                {
                    return;
                }

                // The builder first refreshes its snapping data at the hanger's current origin
                // against the MEP elements, and then derives the aligned transform. A null result
                // leaves the shape untouched.
                var hangerBuilder = new HangerBuilderManager(document, directShape, newSettings);

                hangerBuilder.RefreshSnappingProperties(transform.Origin, mepElements);

                var newTransform = hangerBuilder.GetNewAlignedDirectShapeTransform(transform.Origin);

                if (null != newTransform)
                {
                    directShape.UpdateHanger(newTransform);
                }

            };

            ExceptionsExtensions.RunSafe(action, $"SDHP event: RefreshAngledElbowAlignment failed for {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        /// <summary>
        /// Returns false only when the outer RunSafe calls its failure callback, for example when
        /// SetHangerProperties throws. If neither pane branch applies, nothing is written and the
        /// result is still true, so the caller counts the shape as a success.
        /// </summary>
        private bool ProcessProperties(DirectShape directShape,
            Document doc,
            HangerSettings oldValueModel)
        {
            bool success = true;

            ExceptionsExtensions.RunSafe(() =>
            {
                var dockablePaneViewModel = DirectHangerDockablePaneUtils.DirectPropertiesViewModel;

                HangerSettings newValueModel = null;

                // In this branch the whole settings object comes from the pane. Tiers, rods and
                // overrides are then checked in order, and each of them returns at once if an
                // earlier step already set SnappingRequireUpdate. Only the first detected change
                // sets the flag.
                if (dockablePaneViewModel.ArePropertiesChangeable == true)
                {
                    newValueModel = dockablePaneViewModel.HangerSettingsViewModel.AllProperties;

                    // A failure of a RunUnsafe step is logged and the steps after it still run,
                    // as with ProcessOverrides below under RunSafe.
                    ExceptionsExtensions.RunUnsafe(() =>
                        newValueModel.ProcessVariesParameters(oldValueModel),
                        $"SDHP event: Process Varies Parameters was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunUnsafe(() =>
                        ProcessTiersUpdate(oldValueModel, newValueModel),
                        $"SDHP event: Process Tiers Update was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunUnsafe(() =>
                        ProcessRodsUpdate(oldValueModel, newValueModel),
                        $"SDHP event: Process Rods Update was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunSafe(() =>
                        ProcessOverrides(oldValueModel, newValueModel),
                        $"SDHP event: Process Overrides was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    // A rotation change forces re-snapping unless the pane shows VARIES, which
                    // stands for mixed values across the selection and is not a real rotation.
                    if (newValueModel.Rotation != oldValueModel.Rotation &&
                        newValueModel.Rotation != HangerFittingRotation.VARIES)
                    {
                        newValueModel.SnappingRequireUpdate = true;
                    }
                }
                else if (dockablePaneViewModel.AreAttachmentsChangeable == true &&
                    dockablePaneViewModel.RodAttachmentSettings.Type != RodAttachment.VARIES)
                {
                    // Here the stored settings object is reused as the new one, so only its rod
                    // attachment is replaced. When the pane holds none, the old attachment is
                    // kept.
                    newValueModel = oldValueModel;

                    oldValueModel.RodAttachmentSettings =
                        dockablePaneViewModel.RodAttachmentSettings ?? oldValueModel.RodAttachmentSettings;
                }

                if (newValueModel != null)
                {
                    // Hardware quantity and the top-clamp position are recomputed from the final
                    // model before the write. Their failures are logged and the write still
                    // happens.
                    ExceptionsExtensions.RunUnsafe(() =>
                        newValueModel.RefreshHardwareQuantity(),
                        $"SDHP event: Refresh Hardware Quantity was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunUnsafe(() =>
                        TopClampUtils.ChangeHangerPositionBySidePanel(doc, newValueModel, oldValueModel, directShape),
                        $"SDHP event: Change Hanger Position By Side Panel was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    HangerParametersUtils.SetHangerProperties(directShape, newValueModel);
                }
            },
            $"SDHP event: Aplly Hanger Settings was failed for the hanger {directShape?.Id.GetValue_Integer()}.",
            () => success = false);

            return success;
        }

        /// <summary>
        /// Any change in an override flag between the old and new model requests re-snapping. For
        /// wire-based hangers only the first trapeze wire's anchor flag is compared, and an empty
        /// list yields null, which equals another null.
        /// </summary>
        private void ProcessOverrides(HangerSettings oldValueModel, HangerSettings newValueModel)
        {
            if (newValueModel.SnappingRequireUpdate)
            {
                return;
            }

            if (oldValueModel is MonoHangerSettings oldMonoHanger && newValueModel is MonoHangerSettings newMonoHanger)
            {
                if (!(oldMonoHanger.IsHangerTypeOverriden == newMonoHanger.IsHangerTypeOverriden &&
                    oldMonoHanger.IsInsulationInsertOverriden == newMonoHanger.IsInsulationInsertOverriden &&
                    oldMonoHanger.Rod.IsDiameterOverridden == newMonoHanger.Rod.IsDiameterOverridden &&
                    oldMonoHanger.Rod.IsAnchorOverridden == newMonoHanger.Rod.IsAnchorOverridden &&
                    oldMonoHanger.Rod.IsLengthOverridden == newMonoHanger.Rod.IsLengthOverridden &&
                    oldMonoHanger.Rod.IsCenterBeamClampOverriden == newMonoHanger.Rod.IsCenterBeamClampOverriden &&
                    oldMonoHanger.Rod.IsSideBeamClampOverriden == newMonoHanger.Rod.IsSideBeamClampOverriden))
                {
                    newValueModel.SnappingRequireUpdate = true;
                    return;
                }
            }

            if (oldValueModel is WasherStyledMonoHangerSettings oldWasherHanger &&
                newValueModel is WasherStyledMonoHangerSettings newWasherHanger)
            {
                if (oldWasherHanger.IsHangerWasherOverriden != newWasherHanger.IsHangerWasherOverriden)
                {
                    newValueModel.SnappingRequireUpdate = true;
                    return;
                }
            }

            if (oldValueModel is IWireBased oldWiremolded &&
                newValueModel is IWireBased newWiremolded)
            {
                bool? oldTrapezeWireOverriden = oldWiremolded.TrapezeWireModels
                    .FirstOrDefault()?.AreAnchorsOverridden;

                bool? newTrapezeWireOverriden = newWiremolded.TrapezeWireModels
                    .FirstOrDefault()?.AreAnchorsOverridden;

                if (oldTrapezeWireOverriden != newTrapezeWireOverriden)
                {
                    newValueModel.SnappingRequireUpdate = true;
                    return;
                }
            }

            // This check does not depend on the old model. For example, an override to type B
            // while the class type is A sets the flag even when no override flag changed.
            if (newValueModel is MonoHangerSettings monoHanger)
            {
                if (monoHanger.IsHangerTypeOverriden == true && !monoHanger.ClassHangerType.Equals(monoHanger.OverridenHangerType))
                {
                    newValueModel.SnappingRequireUpdate = true;
                }
            }
        }

        /// <summary>
        /// Applies only when the old model is a multi hanger that is not a duct hanger and the new
        /// model is also a multi hanger. A different tier count or MaxVerticalOffset forces
        /// re-snapping. Otherwise the tiers are compared pairwise by channel structure.
        /// </summary>
        private void ProcessTiersUpdate(HangerSettings oldValueModel, HangerSettings newValueModel)
        {
            if (newValueModel.SnappingRequireUpdate)
            {
                return;
            }

            if (oldValueModel is MultiHangerSettings oldMultiHanger && !oldMultiHanger.IsDuctHanger)
            {
                if (newValueModel is MultiHangerSettings newMultiHanger)
                {
                    if (oldMultiHanger.Trapezes.Count != newMultiHanger.Trapezes.Count ||
                        oldMultiHanger.Rule.MaxVerticalOffset != newMultiHanger.Rule.MaxVerticalOffset)
                    {
                        newValueModel.SnappingRequireUpdate = true;
                    }
                    else
                    {
                        // With equal counts the indices match. The loop stops at the first
                        // differing tier: with three tiers where index 1 differs, the flag becomes
                        // true at i = 1 and index 2 is never compared.
                        for (var i = 0; i < oldMultiHanger.Trapezes.Count && !newValueModel.SnappingRequireUpdate; i++)
                        {
                            var oldTrapeze = oldMultiHanger.Trapezes[i];
                            var newTrapeze = newMultiHanger.Trapezes[i];

                            newValueModel.SnappingRequireUpdate = !oldTrapeze.HasSameChannelStructure(newTrapeze);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to non-duct trapeze hangers whose new model is also a trapeze hanger. A
        /// different rod count, or any rod whose override flags, geometry structure or strut
        /// differ, sets SnappingRequireUpdate.
        /// </summary>
        private void ProcessRodsUpdate(HangerSettings oldValueModel, HangerSettings newValueModel)
        {
            if (newValueModel.SnappingRequireUpdate)
            {
                return;
            }

            if (oldValueModel is TrapezeHangerSettings oldTrapezeHanger && !oldTrapezeHanger.IsDuctHanger)
            {
                if (newValueModel is TrapezeHangerSettings newTrapezeHanger)
                {
                    if (oldTrapezeHanger.Rods.Count != newTrapezeHanger.Rods.Count)
                    {
                        newValueModel.SnappingRequireUpdate = true;
                    }
                    else
                    {
                        for (var i = 0; i < oldTrapezeHanger.Rods.Count && !newValueModel.SnappingRequireUpdate; i++)
                        {
                            var oldTrapeze = oldTrapezeHanger.Rods[i];
                            var newTrapeze = newTrapezeHanger.Rods[i];

                            newValueModel.SnappingRequireUpdate =
                                oldTrapeze.IsDiameterOverridden != newTrapeze.IsDiameterOverridden ||
                                oldTrapeze.IsAnchorOverridden != newTrapeze.IsAnchorOverridden ||
                                oldTrapeze.IsCenterBeamClampOverriden != newTrapeze.IsCenterBeamClampOverriden ||
                                oldTrapeze.IsSideBeamClampOverriden != newTrapeze.IsSideBeamClampOverriden ||
                                !oldTrapeze.HasSameGeometryStructure(newTrapeze) ||
                                !oldTrapeze.Strut.IsAlmostEqualTo(newTrapeze.Strut);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the stored global hanger settings, changes only this one flag and saves the whole
        /// settings object back.
        /// </summary>
        private static void SetChangesByDockablePanelValue(bool value)
        {
            var service = new GlobalHangerSettingStoringUtils(false);

            var globalSettings = service.GetSettings();

            globalSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue = value;

            service.SaveSettings(globalSettings);
        }
    }
}
