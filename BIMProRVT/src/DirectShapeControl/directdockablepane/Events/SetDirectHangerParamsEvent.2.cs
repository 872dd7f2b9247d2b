/*
 * Applies the hanger settings from the dockable panel to the selected DirectShapes when the
 * external event runs, then logs the counts and refreshes the pane. Execute opens one transaction
 * and passes each hanger to ProcessProperties. That method reads the hanger's current settings,
 * builds new ones from the panel, and runs the varies, tier, rod and override steps, which decide
 * whether SnappingRequireUpdate must be set before the settings are written back. A dockable-panel
 * flag in the stored global settings is raised before editing and cleared at the end.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Options;
using DirectShapeControl.Model.Strategies;
using DirectShapeControl.Model.Strategies.Options;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Maths;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.UI;
using BradeLia.Revit.Utilities;
using System;
using System.Linq;
using BradeLia.Common.Products;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Model;
using DirectShapeControl.Utils.HangerBuilder;
using DirectShapeControl.Model.Mappers;
using BIM.Types;
using Plumbing = BIM.Types.Plumbing;
using BIM.Types.HangerStandard;
using DirectShapeControl.Model.Originator;
using MoreLinq;

namespace DirectShapeControl.DirectDockablePane.Events
{
    public class SetDirectHangerParamsEvent : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            // With no active UI document selIds is null, which makes directShapes null and ends
            // the event before anything changes.
            var selIds = app.ActiveUIDocument?.Selection.GetElementIds();
            var doc = app.ActiveUIDocument.Document;
            // The query is lazy, so elements are looked up while the transaction below enumerates
            // it. Elements that are not DirectShapes become null and are skipped without being
            // counted.
            var directShapes = selIds?.Select(sId => doc.GetElement(sId) as DirectShape);

            if (directShapes == null)
            {
                return;
            }

            ApplySettingsInfo result = new ApplySettingsInfo();

            // The flag stays true in the stored settings through editing and logging, and is set
            // back to false only afterwards.
            SetChangesByDockablePanelValue(true);

            // All hangers are edited in one transaction. A hanger whose processing fails is added
            // to Error and ErrorIds, and the remaining hangers are still processed.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                foreach (var directShape in directShapes)
                {
                    if (directShape == null)
                    {
                        continue;
                    }

                    var hangerId = directShape.Id.GetValue_Integer();

                    if(ProcessProperties(directShape, doc))
                    {
                        result.Success++;
                        result.SuccessIds.Add(hangerId);
                    }                    
                    else
                    {
                        result.Error++;
                        result.ErrorIds.Add(hangerId);
                    }                    
                }

                // The settings cache is applied once, inside the same transaction, after every
                // hanger has been handled.
                HangerSettingsCache.Instance(app.ActiveUIDocument.Document).ApplyCache();
            }, Transactions.SET_PARAMETERS_VALUES);

            ExceptionsExtensions.RunSafe(() => 
            {
                using (ResultTracker rt = new ResultTracker(new ApplySettingsEventHandler("Apply Hanger Settings", doc.Title, doc.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, result)))
                {
                    Log.Instance.Info("SDHP event: Apply Hanger Settings was finished.");
                }
            });

            SetChangesByDockablePanelValue(false);
            
            // The refresh uses the original selection ids, including elements skipped above.
            DirectHangerDockablePaneUtils.UpdateDockablePane(app, selIds.ToList(), true);
        }

        public string GetName()
        {
            return "Direct Set Parameters External Event";
        }

        /// <summary>
        /// Returns true unless the outer RunSafe invokes its last callback, which clears success.
        /// When properties are editable, the panel's settings become the new model and the varies,
        /// tiers, rods and overrides steps run in that order. Each of the last three returns at
        /// once if SnappingRequireUpdate is already true, so the first one to set it makes the
        /// others skip. Settings are written back only when one of the two branches produced a
        /// model.
        /// </summary>
        private bool ProcessProperties(DirectShape directShape, Document doc)
        {
            bool success = true;
            ExceptionsExtensions.RunSafe(() =>
            {
                var mainViewModel = DirectHangerDockablePaneUtils.DirectPropertiesViewModel;
                var oldValueModel = HangerParametersUtils.GetHangerProperties(directShape);
                HangerSettings newValueModel = null;

                if (mainViewModel.ArePropertiesChangeable)
                {
                    newValueModel = mainViewModel.HangerSettingsViewModel.AllProperties;

                    ExceptionsExtensions.RunUnsafe(() => newValueModel.ProcessVariesParameters(oldValueModel), $"SDHP event: Process Varies Parameters was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunUnsafe(() => ProcessTiersUpdate(oldValueModel, newValueModel), $"SDHP event: Process Tiers Update was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunUnsafe(() => ProcessRodsUpdate(oldValueModel, newValueModel), $"SDHP event: Process Rods Update was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunSafe(() => ProcessOverrides(oldValueModel, newValueModel), $"SDHP event: Process Overrides was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    // After controlling of rods and wires some main panel updates
                    // affect on rods and wires. Therefore we need to process next
                    // working with rotation and fitting angle after rods/wires.
                    // In the case when rotation is changed we need to force tiers 
                    // to update because user may want to change rotation only.
                    if (newValueModel.Rotation != oldValueModel.Rotation && newValueModel.Rotation != HangerFittingRotation.VARIES)
                    {
                        newValueModel.SnappingRequireUpdate = true;
                    }
                }
                else if (mainViewModel.AreAttachmentsChangeable && mainViewModel.RodAttachmentSettings.Type != RodAttachment.VARIES)
                {
                    // In this attachments-only branch the new and old models are one object, so
                    // setting RodAttachmentSettings on oldValueModel also changes newValueModel. A
                    // null panel value keeps the existing attachment, and later steps receive the
                    // same object as both old and new.
                    newValueModel = oldValueModel;
                    oldValueModel.RodAttachmentSettings = mainViewModel.RodAttachmentSettings ?? oldValueModel.RodAttachmentSettings;
                }

                if (newValueModel != null)
                {
                    ExceptionsExtensions.RunUnsafe(() => newValueModel.RefreshHardwareQuantity(), $"SDHP event: Refresh Hardware Quantity was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    ExceptionsExtensions.RunUnsafe(() => TopClampUtils.ChangeHangerPositionBySidePanel(doc, newValueModel, oldValueModel, directShape), $"SDHP event: Change Hanger Position By Side Panel was failed for the hanger {directShape?.Id.GetValue_Integer()}.");

                    HangerParametersUtils.SetHangerProperties(directShape, newValueModel);
                }
            }, $"SDHP event: Aplly Hanger Settings was failed for the hanger {directShape?.Id.GetValue_Integer()}.", () => success = false);

            return success;
        }
        /// <summary>
        /// Sets the flag when an override flag differs between the models. It checks mono hangers
        /// first, covering the type, the insulation insert and five rod flags. It then checks
        /// washer style, then the first wire's anchors, returning at the first match. The last rule
        /// also sets the flag when a mono hanger's type is overridden to something other than its
        /// class type, even if no flag changed.
        /// </summary>
        private void ProcessOverrides(HangerSettings oldValueModel, HangerSettings newValueModel)
        {
            if (newValueModel.SnappingRequireUpdate) return;

            if (oldValueModel is MonoHangerSettings oldMonoBased && newValueModel is MonoHangerSettings newMonoBased
                && !(oldMonoBased.IsHangerTypeOverriden == newMonoBased.IsHangerTypeOverriden
                && oldMonoBased.IsInsulationInsertOverriden == newMonoBased.IsInsulationInsertOverriden
                && oldMonoBased.Rod.IsDiameterOverridden == newMonoBased.Rod.IsDiameterOverridden
                && oldMonoBased.Rod.IsAnchorOverridden == newMonoBased.Rod.IsAnchorOverridden
                && oldMonoBased.Rod.IsLengthOverridden == newMonoBased.Rod.IsLengthOverridden
                && oldMonoBased.Rod.IsCenterBeamClampOverriden == newMonoBased.Rod.IsCenterBeamClampOverriden
                && oldMonoBased.Rod.IsSideBeamClampOverriden == newMonoBased.Rod.IsSideBeamClampOverriden))
            {
                newValueModel.SnappingRequireUpdate = true;
                return;
            }

            if (oldValueModel is WasherStyledMonoHangerSettings oldWasherBased && newValueModel is WasherStyledMonoHangerSettings newWasherBased
                && oldWasherBased.IsHangerWasherOverriden != newWasherBased.IsHangerWasherOverriden)
            {
                newValueModel.SnappingRequireUpdate = true;
                return;
            }

            // Only the first wire is compared. An empty list yields null, so empty against a wire
            // with false anchors counts as a difference, while two empty lists do not.
            if (oldValueModel is IWireBased oldBased && newValueModel is IWireBased newBased
                && oldBased.TrapezeWireModels.FirstOrDefault()?.AreAnchorsOverridden != newBased.TrapezeWireModels.FirstOrDefault()?.AreAnchorsOverridden)
            {
                newValueModel.SnappingRequireUpdate = true;
                return;
            }

            if (newValueModel is MonoHangerSettings newHanger
                && newHanger.IsHangerTypeOverriden == true
                && !newHanger.ClassHangerType.Equals(newHanger.OverridenHangerType))
            {
                newValueModel.SnappingRequireUpdate = true;
            }           
        }
        /// <summary>
        /// Only non-duct multi-tier hangers whose new model is also multi-tier are checked. A
        /// different tier count or MaxVerticalOffset sets the flag at once; for example, 2 old
        /// tiers against 3 new ones set it without comparing any tier. Otherwise tiers are compared
        /// by index, and the loop stops at the first tier whose channel structure differs.
        /// </summary>
        private void ProcessTiersUpdate(HangerSettings oldValueModel, HangerSettings newValueModel)
        {
            if (newValueModel.SnappingRequireUpdate) return;

            if (!(oldValueModel is MultiHangerSettings oldTiered) || oldTiered.IsDuctHanger) return;

            if (newValueModel is MultiHangerSettings newTiered)
            {
                if (oldTiered.Trapezes.Count != newTiered.Trapezes.Count || oldTiered.Rule.MaxVerticalOffset != newTiered.Rule.MaxVerticalOffset)
                {
                    newValueModel.SnappingRequireUpdate = true;
                }
                else
                {
                    for (int i = 0; i < oldTiered.Trapezes.Count && !newValueModel.SnappingRequireUpdate; i++)
                    {
                        var oldTier = oldTiered.Trapezes[i];
                        var newTier = newTiered.Trapezes[i];

                        newValueModel.SnappingRequireUpdate = !oldTier.HasSameChannelStructure(newTier);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors the tier step for the rods of non-duct trapeze hangers. A change in rod count
        /// sets the flag; otherwise rods are compared by index on four override flags, on geometry
        /// structure, and on strut values within a tolerance of 1e-06.
        /// </summary>
        private void ProcessRodsUpdate(HangerSettings oldValueModel, HangerSettings newValueModel)
        {
            if (newValueModel.SnappingRequireUpdate) return;

            if (!(oldValueModel is TrapezeHangerSettings oldSteelTrapeze) || oldSteelTrapeze.IsDuctHanger) return;

            if (newValueModel is TrapezeHangerSettings newTrapeze)
            {
                if (oldSteelTrapeze.Rods.Count != newTrapeze.Rods.Count)
                {
                    newValueModel.SnappingRequireUpdate = true;
                }
                else
                {
                    for (int i = 0; i < oldSteelTrapeze.Rods.Count && !newValueModel.SnappingRequireUpdate; i++)
                    {
                        var oldRod = oldSteelTrapeze.Rods[i];
                        var newRod = newTrapeze.Rods[i];

                        var geometryWasNotUpdated = oldRod.IsDiameterOverridden != newRod.IsDiameterOverridden
                            || oldRod.IsAnchorOverridden != newRod.IsAnchorOverridden
                            || oldRod.IsCenterBeamClampOverriden != newRod.IsCenterBeamClampOverriden
                            || oldRod.IsSideBeamClampOverriden != newRod.IsSideBeamClampOverriden;

                        // The assignment may write false, but the loop only continues while the
                        // flag is false, so once a rod differs the flag stays true.
                        newValueModel.SnappingRequireUpdate = geometryWasNotUpdated || !oldRod.HasSameGeometryStructure(newRod) || oldRod.Strut.IsAlmostEqualTo(newRod.Strut, 1e-06) == false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the stored global settings, changes only ChangesByDockablePanelValue and saves the
        /// whole settings object back.
        /// </summary>
        private static void SetChangesByDockablePanelValue(bool value)
        {
            var gsu = new GlobalHangerSettingStoringUtils(false);

            var set = gsu.GetSettings();

            set.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue = value;

            gsu.SaveSettings(set);
        }
    }
}
