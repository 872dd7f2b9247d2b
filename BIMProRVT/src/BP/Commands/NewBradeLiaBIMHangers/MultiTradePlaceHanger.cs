/*
 * Places trapeze hangers that hold elements of several trades on one strut trapeze. The
 * constructor prepares one multi-trade settings object that every later step reads. RunMethod
 * first asks for a selection and then opens the advanced trapeze dialog, whose callback writes
 * rods, tiers and vertical offset back into that object. Only if the callback ran does it show the
 * options bar, switch updaters into creation mode and call StartPlacement, restoring them
 * afterwards. RunPlacement clones the settings, chooses the target elements and places the hangers
 * inside one transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.Bars;
using DirectShapeControl.UI.ViewModel.Dialogs;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.HangerRunUpdate;
using DirectShapeControl.Utils.Model;
using DirectShapeControl.Utils.Updaters;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ObroLix.HELPERS;
using HangerWorksPro_Revit;
using DirectShapeControl.Model;
using HangerWorksPro_Revit.HangerPlacement;
using Autodesk.Revit.DB.Structure;
using BradeLia.Net.Extensions;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    internal class MultiTradePlaceHanger : QuickPlaceHanger
    {
        protected override Rules.HangerRuleAssignment GalrinixGroupFilter => Rules.HangerRuleAssignment.ANY;
        private TrapezeHangerSettings setUpHangerSettings;

        public MultiTradePlaceHanger(IBIMProCommand bradeliaCommand_Revit) : base(bradeliaCommand_Revit, Rules.HangerRuleAssignment.MUlTIPLE)
        {
            // The as cast relies on the default Strut settings being TrapezeHangerSettings;
            // otherwise it yields null and the next line throws.
            setUpHangerSettings = HangerSettings.GetDefaultHangerSettingsByType(TrapezeHangerTierTypes.Strut.GetDescription()) as TrapezeHangerSettings;
            setUpHangerSettings.IsMultiTrade = true;
            setUpHangerSettings.Rule = DirectShapeControl.Model.DirectHangerPlacementRuleModel.GetInfinityRule();
            setUpHangerSettings.Rule.MaxVerticalOffset = new Length(6, LengthUnits.FractionalFootInches);
            // The first tier spans from elevation 0 up to its own total channel height; this needs
            // at least one tier in Trapezes.
            setUpHangerSettings.Trapezes[0].TopElevation = setUpHangerSettings.Trapezes[0].GetTotalChannelHeight();
            setUpHangerSettings.Trapezes[0].BotElevation = 0;
        }

        public override Result RunMethod()
        {
            var transResult = Result.Succeeded;
            // Any result other than Succeeded, such as a cancelled selection, ends the command
            // before the dialog opens.
            transResult = SelectGalrinixGroup();
            if (transResult != Result.Succeeded)
            {
                return transResult;
            }

            // Only the dialog callback sets this flag, and it is read right after
            // OpenAdvancedSettings returns, so placement goes ahead only if the callback has run
            // by then.
            bool applied = false;
            try
            {
                TrapezeSettingsController controller = TrapezeSettingsController.GetInstance();
                // Tiers are passed in descending TierName order, and the offset is converted to
                // decimal feet, so the default 6 inches becomes 0.5.
                controller.UpdateData(
                    setUpHangerSettings.Rods,
                    setUpHangerSettings.Trapezes.OrderByDescending(t => t.TierName).ToList(),
                    true,
                    setUpHangerSettings.Rule.MaxVerticalOffset[LengthUnits.DecimalFeet]);

                controller.OpenAdvancedSettings(
                    (rods, trapezes, newVerticalOffset) =>
                    {
                        setUpHangerSettings.Rods = rods;
                        setUpHangerSettings.Trapezes = trapezes;
                        setUpHangerSettings.Rule.MaxVerticalOffset = newVerticalOffset;
                        applied = true;
                    },
                    true);
            }
            catch (Exception e)
            {
                // The dialog is closed and the error is logged; unless the callback had already
                // run, applied stays false and the command returns Cancelled.
                TrapezeSettingsController.GetInstance().CloseAdvancedSettings();
                Log.Instance.Error(e);
            }

            if (!applied)
            {
                return Result.Cancelled;
            }

            // The options bar reuses the tooltip of the placement button as its text.
            EditAssignmentOptionBar optionsBar = new EditAssignmentOptionBar(
                true, 
                runPlaceHangers.Button.ToolTip, 
                false, 
                false,
                false,
                false);
            RibbonController.ShowOptionsBar(optionsBar, true);

            try
            {
                // The hanger updater stays disabled and the run manager stays in creation mode for
                // the whole placement; the finally block undoes both and hides the bar, even after
                // an exception.
                DirectShapeHangerUpdater.DisableUpdater();
                HangerRunUpdateManager.EnableCreationMode();

                transResult = StartPlacement();

                // Cancelling from the options bar turns the reported result into Cancelled,
                // whatever StartPlacement returned.
                if (optionsBar.State == EditAssignmentOptionBarState.CANCEL)
                {
                    transResult = Result.Cancelled;
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
            finally
            {
                HangerRunUpdateManager.EnableUpdateMode();
                RibbonController.HideOptionsBar();
                DirectShapeHangerUpdater.EnableUpdater();
            }

            return transResult;
        }

        protected override SelectPlacementRulesResult GetRulesResult()
        {
            // Returns an empty result instead of letting the user choose placement rules.
            return SelectPlacementRulesResult.CreateEmpty();
        }

        protected override Result RunPlacement(SelectPlacementRulesResult selectRulesResult)
        {
            // Each placement works on a clone, and the spacing type and linked-model id are
            // written to that clone.
            var hangerSettings = setUpHangerSettings.Clone() as TrapezeHangerSettings;

            hangerSettings.SpacingAndOffsets.DistributionType = SpacingOptionsUtils.SequenceTypes[selectRulesResult.SpacingOptions];
            // The null-conditional leaves LinkedModel null when there is no selection document
            // instance.
            hangerSettings.LinkedModel = selectionDocumentInstance?.UniqueId;

            // If the picked element has a location line, all selected ids are resolved in
            // selectionDocument; otherwise only the picked element is used.
            List<Element> validGalrinix;
            //PIPES/DUCTS/TRAYS
            if (pickedMep.GetLocationCurveLine() != null)
                validGalrinix = selection.Select(id => selectionDocument.GetElement(id)).ToList();
            else//HANGMEPSGROUP
                validGalrinix = new List<Element> { pickedMep };

            AssignRotation(hangerSettings, validGalrinix);
            // Placement, parameter assignment, snapping flags and cache application all run in one
            // transaction on the active document, which need not be selectionDocument.
            TransactionUtils.WrapInTransaction(
                runPlaceHangers.ActiveUIDoc.Document,
                () =>
                {
                    // default(Vector3) passes the zero vector.
                    var h = HangerPlacer_DirectShapeHanger.PlaceHanger(
                        runPlaceHangers.ActiveUIDoc.Document,
                        pickedPoint,
                        hangerSettings,
                        validGalrinix,
                        default(Vector3),
                        true);

                    AssignParameters(h);

                    // Only hangers that are DirectShape elements get marked; their properties are
                    // read, flagged for a snapping update and written back.
                    foreach (IPlacedHanger placeHanger in h)
                    {
                        if (placeHanger.Hanger is DirectShape hanger)
                        {
                            var hangerSetting = HangerParametersUtils.GetHangerProperties(hanger);
                            hangerSetting.SnappingRequireUpdate = true;
                            HangerParametersUtils.SetHangerProperties(hanger, hangerSetting);
                        }
                    }

                    // The settings cache is applied last, inside the same transaction as the
                    // placed hangers.
                    HangerSettingsCache.Instance(runPlaceHangers.ActiveUIDoc.Document).ApplyCache();
                },
                Transactions.MULTI_TRADE_PLACE_HANGER);

            return Result.Succeeded;
        }
    }
}
