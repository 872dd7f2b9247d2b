/*
 * Runs the edit-spacing command for hangers inside one transaction group. The user first picks
 * hangers and their MEP elements through EditAssignmentViewController. The shared global settings
 * are then switched to the Recalculate placement mode for manually moved hangers, and a modal
 * dialog opens. Each spacing change in the dialog is applied at once in its own transaction: the
 * new distribution type is written to every selected hanger, and hangers are updated per selected
 * MEP element. On close, the placement mode and caches are restored, and the group is assimilated
 * only if the user accepted, so canceled previews are rolled back.
 */
using Autodesk.Revit.UI;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.UI.ViewModel.Rules;
using DirectShapeControl.UI.Views.Rules;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Controllers;
using DirectShapeControl.Utils.Updaters.Managers.HangerManagers;
using BradeLia.Maths.Sequences;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Static;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.Utils
{
    internal class HangerSpacingUtils
    {
        private UIDocument _uIDoc;
        private HangedModifiedManager _hangedModifiedManager;
        private EditHangerSpacing_Settings _editHangerSpacing_Settings;
        private IEnumerable<DirectShape> _hangers;
        /// <summary>
        /// The MEP elements picked with the hangers; ApplyChanges updates hangers through each of
        /// them.
        /// </summary>
        private IEnumerable<Element> _galrinix;
        /// <summary>
        /// Stays Failed unless both the selection and the dialog succeed; the finally block uses it
        /// to choose between assimilating and rolling back the group.
        /// </summary>
        private Result _editResult;

        public HangerSpacingUtils(UIDocument uIDoc)
        {
            _uIDoc = uIDoc;
            _hangedModifiedManager = new HangedModifiedManager();
            _editHangerSpacing_Settings = new EditHangerSpacing_Settings();
            _editResult = Result.Failed;
        }

        internal Result RunEditSpacing()
        {
            EditAssignmentViewController editAssignmentViewController = new EditAssignmentViewController(_uIDoc);
            GlobalHangerSettingStoringUtils hangerSettingStoringUtils = new GlobalHangerSettingStoringUtils();
            var hangerPlacementSettings = hangerSettingStoringUtils.GetSettings();
            // Remembered so the finally block can put it back.
            var currentPlacementMode = hangerPlacementSettings.ManuallyMovedHangersSettings.PlacementMode;

            using (TransactionGroup tg = new TransactionGroup(_uIDoc.Document, Constants.Transactions.EDIT_SPACING_COMMAND))
            {
                tg.Start();
                try
                {
                    _editResult = editAssignmentViewController.StartCustomSelectHangersGroup(
                        isFinal: true, 
                        customFinalStepText: Constants.UI.EDIT_HANGER_SPACING_TEXT,
                        isSelectionRestricted: true, 
                        hangerAssignmentTypes: HangerAssignmentTypes.MUlTIPLE);

                    // The finally block still runs on this early return, restoring the placement
                    // mode and closing the group according to _editResult.
                    if (_editResult != Result.Succeeded || !editAssignmentViewController.SelectedHangersIds.Any())
                        return _editResult;

                    _hangers = editAssignmentViewController.SelectedHangersIds
                        .Select(hId => _uIDoc.Document.GetElement(hId) as DirectShape)
                        .Where(h => h != null)
                        .ToList();

                    var existingSpacingTypes = _hangers
                        .Select(hanger => HangerParametersUtils.GetHangerProperties(hanger).SpacingAndOffsets.DistributionType)
                        .Distinct();

                    // An option is preset only when all selected hangers share one distribution
                    // type; mixed types keep the default in _editHangerSpacing_Settings.
                    if (existingSpacingTypes.Count() == 1)
                    {
                        _editHangerSpacing_Settings.SpacingOptions = SpacingOptionsUtils.GetSpacingOptions(existingSpacingTypes.FirstOrDefault());
                    }

                    _galrinix = editAssignmentViewController.SelectedGalrinix;

                    // ApplySettings changes only the shared in-memory cache, so code reading the
                    // global settings during the dialog gets Recalculate and the settings file is
                    // not written.
                    hangerPlacementSettings.ManuallyMovedHangersSettings.PlacementMode = PlacementMode.Recalculate;
                    hangerSettingStoringUtils.ApplySettings(hangerPlacementSettings);

                    ShowEditDialog();
                }
                finally
                {
                    hangerPlacementSettings.ManuallyMovedHangersSettings.PlacementMode = currentPlacementMode;
                    hangerSettingStoringUtils.ApplySettings(hangerPlacementSettings);

                    _hangedModifiedManager.Clear();
                    HangerSettingsCache.Instance(_uIDoc.Document).ClearCache();

                    // When Succeeded, the transactions committed by ApplyChanges are merged into
                    // one undo step; otherwise they are all undone.
                    if (_editResult == Result.Succeeded)
                        tg.Assimilate();
                    else
                        tg.RollBack();
                }
            }

            return _editResult;
        }

        private void ShowEditDialog()
        {
            // Reset so that closing the window any way other than through Accepted leaves Failed
            // and the group is rolled back.
            _editResult = Result.Failed;
            EditHangerSpacingWindow mainWindow = new EditHangerSpacingWindow();
            // The view model is given the same settings object that ApplyChanges reads.
            EditHangerSpacing_ViewModel mainViewModel = new EditHangerSpacing_ViewModel(_editHangerSpacing_Settings);
            mainViewModel.Canceled += (_, args) => mainWindow.Close();
            mainViewModel.SpacingOptionsChanged += (_, args) => ApplyChanges();
            mainViewModel.Accepted += (_, args) =>
                                      {
                                          _editResult = Result.Succeeded;
                                          mainWindow.Close();
                                      };
            mainWindow.DataContext = mainViewModel;
            mainWindow.ShowDialog();
        }

        private void ApplyChanges()
        {
            // SpacingOptions.None writes nothing.
            if (_editHangerSpacing_Settings.SpacingOptions == SpacingOptions.None)
                return;

            _uIDoc.Document.WrapInTransaction(() =>
            {
                // Taken from the first hanger and reused for every hanger and for the MEP updates;
                // it stays null when _hangers is empty, which skips the MEP step.
                HangerDocumentInfo documentInfo = null;

                foreach (var hanger in _hangers)
                {
                    DirectShapeControl.Model.Hangers.HangerSettings hangerProperties = HangerParametersUtils.GetHangerProperties(hanger);

                    if (documentInfo == null)
                    {
                        documentInfo = HangerUtils.GetDocumentInfo(hanger, hangerProperties);
                    }

                    // SequenceTypes maps the chosen option to the distribution type stored on the
                    // hanger.
                    hangerProperties.SpacingAndOffsets.DistributionType = SpacingOptionsUtils.SequenceTypes[_editHangerSpacing_Settings.SpacingOptions];
                    HangerParametersUtils.SetHangerProperties(hanger, hangerProperties);
                }

                if (documentInfo != null)
                {
                    // Each MEP element is updated with the full list of selected MEP ids as
                    // integers.
                    List<int> selectedMepIds = _galrinix
                        .Select(mep => mep.Id.GetValue_Integer())
                        .ToList();

                    _galrinix.ForEach(mep => _hangedModifiedManager.UpdateHangersByMep(mep, selectedMepIds, documentInfo));
                }
            }, Constants.Transactions.DIRECT_SHAPE_HANGER_DISTRIBUTION_UPDATE);

        }
    }
}
