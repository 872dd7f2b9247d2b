/*
 * Process-wide singleton that keeps the current lists of reference planes, linked models and
 * levels and opens a modal dialog for choosing what a hanger rod attaches to. The Update methods
 * replace the lists, OpenAttachmentSettings copies them into a shared view model together with the
 * current settings, and GetNameByAttachedTo resolves an attachment value back to its display name.
 * The same view model is reused across openings, so each opening wires fresh event handlers and
 * removes all of them again when the dialog ends.
 */
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.Views.Settings;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel.Dialogs
{
    public class RodAttachmentSettingsController
	{
        /// <summary>
        /// Created lazily on the first GetInstance call and then shared; the creation check has no
        /// locking.
        /// </summary>
        private static RodAttachmentSettingsController _instance;

        private HangerRodAttachmentViewModel _dataModel;
        private List<DefaultItem> _planes;
        private List<DefaultItem> _linkedModels;
        private List<DefaultItem> _levels;

		private RodAttachmentSettingsController()
		{
            _planes = new List<DefaultItem>();
            _linkedModels = new List<DefaultItem>();
            _levels = new List<DefaultItem>();

            _dataModel = new HangerRodAttachmentViewModel();
        }

        public static RodAttachmentSettingsController GetInstance()
        {
			if (_instance == null)
			{
                _instance = new RodAttachmentSettingsController();
			}

			return _instance;
		}

        public string GetNameByAttachedTo(string attachedTo)
        {
            // Searches planes, then linked models, then levels, and returns the Name of the first
            // item whose Value equals attachedTo, or an empty string when there is no match.
            string planeName = _planes?.Union(_linkedModels)
                ?.Union(_levels)
                ?.FirstOrDefault(a => a.Value.Equals(attachedTo))?.Name;

            return planeName ?? string.Empty;
        }

		public void OpenAttachmentSettings(Action<RodAttachmentSettings> onSuccess, RodAttachmentSettings currentSettings)
        {
            HangerRodAttachmentDlg attachmentDlg = new HangerRodAttachmentDlg();

            _dataModel.LinkedModels = _linkedModels;
            _dataModel.ReferencePlanes = _planes;
            _dataModel.Levels = _levels;

            // With no current settings the dialog opens with attachment type NONE and the
            // INVALID_GUID constant as the attached element.
            _dataModel.Type = (currentSettings != null) ? currentSettings.Type : Model.Enums.RodAttachment.NONE;
            _dataModel.AttachedToUniqueId = currentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID;

            attachmentDlg.DataContext = _dataModel;

            // Applying passes the chosen settings to onSuccess and then raises Canceled, which
            // reuses the cancel path to remove the handlers and close the dialog.
            _dataModel.SettingsApplied += (sender, settings) =>
            {
                onSuccess.Invoke(settings);
                _dataModel.Canceled.Invoke(this, new EventArgs());
            };

            _dataModel.Canceled += (sender, settings) =>
            {
                // Every subscriber of both events is removed, including any left over from earlier
                // openings, because the view model outlives this dialog and handlers would
                // otherwise pile up and call old callbacks.
                foreach (var canceledSubscriber in _dataModel.Canceled.GetInvocationList())
                {
                    _dataModel.Canceled -= (EventHandler)canceledSubscriber;
                }
                foreach (var canceledSubscriber in _dataModel.SettingsApplied.GetInvocationList())
                {
                    _dataModel.SettingsApplied -= (EventHandler<RodAttachmentSettings>)canceledSubscriber;
                }
                attachmentDlg.Close();
            };

            // Closing the window by other means also runs the cleanup; after a cleanup Canceled
            // has no subscribers, so the null check makes this a no-op.
            attachmentDlg.Closed += (sender, args) =>
            {
                _dataModel.Canceled?.Invoke(this, new EventArgs());
            };


            attachmentDlg.DataContext = _dataModel;
            attachmentDlg.ShowDialog();
        }

        public void UpdatePlaneList(IEnumerable<DefaultItem> planes)
        {
            // Each Update method copies the sequence into a new list instead of changing the old
            // one, and a null argument makes ToList throw.
            _planes = planes.ToList();
        }

        public void UpdateLinkedModelList(IEnumerable<DefaultItem> linkedModels)
        {
            _linkedModels = linkedModels.ToList();
        }

        public void UpdateLevelList(IEnumerable<DefaultItem> levels)
        {
            _levels = levels.ToList();
        }
    }
}
