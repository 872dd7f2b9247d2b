/*
 * Backs the dialog for choosing where a hanger rod attaches. The four Is* flags act as a radio
 * group over the inherited Type. Each candidate list preselects its first item, and whichever
 * selection matches the active Type is written into AttachedToUniqueId. Setting AttachedToUniqueId
 * from outside works the other way and reselects the matching list item. Assign the lists before
 * assigning a stored AttachedToUniqueId, because each list assignment overwrites the id with its
 * first item. OK raises SettingsApplied with the base class's data model, and Cancel raises
 * Canceled.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;
using EvteRex.Commands;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel
{
    public class HangerRodAttachmentViewModel : RodAttachmentSettings
    {
        private List<DefaultItem> linkedModels;
        private List<DefaultItem> referencePlanes;
        private List<DefaultItem> levels;
        private DefaultItem selectedLinkedModel;
        private DefaultItem selectedReferencePlane;
        private DefaultItem selectedLevel;

        /// <summary>
        /// Subscribers receive the result of GetDataModel() as the event argument; if nobody
        /// subscribes, OK shows an error box instead.
        /// </summary>
        public EventHandler<RodAttachmentSettings> SettingsApplied;
        public EventHandler Canceled;
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public bool IsNearestStructure
        {
            get => Type == RodAttachment.NEAREST_STRUCTURE;
            // Checking an option makes it the Type; unchecking the option that is currently active
            // resets Type to NONE.
            set => SetType(RodAttachment.NEAREST_STRUCTURE, value);
        }
        public bool IsLinkedModel
        {
            get => Type == RodAttachment.LINKED_MODEL;
            set => SetType(RodAttachment.LINKED_MODEL, value);
        }
        public bool IsLevelAbove
        {
            get => Type == RodAttachment.LEVEL_ABOVE;
            set => SetType(RodAttachment.LEVEL_ABOVE, value);
        }
        public bool IsReferencePlane
        {
            get => Type == RodAttachment.REFERENCE_PLANE;
            set => SetType(RodAttachment.REFERENCE_PLANE, value);
        }
        /// <summary>
        /// Each target option is enabled only when its candidate list is non-null and non-empty.
        /// </summary>
        public bool IsLinkedModelEnabled => LinkedModels?.Any() ?? false;
        public bool IsReferencePlaneEnabled => ReferencePlanes?.Any() ?? false;
        public bool IsLevelEnabled => Levels?.Any() ?? false;
        /// <summary>
        /// Raises change notifications for all four flags so every radio button refreshes, then
        /// recomputes the attached id for the new type.
        /// </summary>
        public override RodAttachment Type
        {
            get => base.Type;
            set
            {
                base.Type = value;
                OnPropertyChanged(nameof(IsNearestStructure));
                OnPropertyChanged(nameof(IsLinkedModel));
                OnPropertyChanged(nameof(IsLevelAbove));
                OnPropertyChanged(nameof(IsReferencePlane));
                UpdateAttachedTo();
            }
        }
        /// <summary>
        /// An outside assignment moves the list selection to the item whose Value equals the new
        /// id.
        /// </summary>
        public override string AttachedToUniqueId
        {
            get => base.AttachedToUniqueId;
            set
            {
                base.AttachedToUniqueId = value;
                UpdateSelectedValue();
            }
        }

        public DefaultItem SelectedLinkedModel
        {
            get => selectedLinkedModel;
            set
            {
                selectedLinkedModel = value;
                UpdateAttachedTo();
                OnPropertyChanged(nameof(SelectedLinkedModel));
            }
        }
        public List<DefaultItem> LinkedModels
        {
            // Returns a fresh copy, so callers cannot change the backing list; null stays null.
            get => linkedModels?.ToList();
            set
            {
                linkedModels = value;
                OnPropertyChanged(nameof(LinkedModels));
                OnPropertyChanged(nameof(IsLinkedModelEnabled));
                // Preselecting the first item also rewrites AttachedToUniqueId when a linked model
                // is the active type.
                SelectedLinkedModel = linkedModels?.FirstOrDefault();
            }
        }
        public DefaultItem SelectedReferencePlane
        {
            get => selectedReferencePlane;
            set
            {
                selectedReferencePlane = value;
                UpdateAttachedTo();
                OnPropertyChanged(nameof(SelectedReferencePlane));
            }
        }
        public List<DefaultItem> ReferencePlanes
        {
            get => referencePlanes?.ToList();
            set
            {
                referencePlanes = value;
                OnPropertyChanged(nameof(ReferencePlanes));
                OnPropertyChanged(nameof(IsReferencePlaneEnabled));

                SelectedReferencePlane = referencePlanes?.FirstOrDefault();
            }
        }
        public DefaultItem SelectedLevel
        {
            get => selectedLevel;
            set
            {
                selectedLevel = value;
                UpdateAttachedTo();
                OnPropertyChanged(nameof(SelectedLevel));
            }
        }
        public List<DefaultItem> Levels
        {
            get => levels?.ToList();
            set
            {
                // An "(Automatic)" entry valued INVALID_GUID is put first unless one is already
                // present. For example, [L1, L2] becomes [(Automatic), L1, L2], and (Automatic) is
                // selected, so Level Above resolves to INVALID_GUID.
                levels = value.ToList();
                if (!levels.Select(l => l.Value).Contains(Constants.INVALID_GUID))
                    levels.Insert(0, new DefaultItem("(Automatic)", Constants.INVALID_GUID));

                OnPropertyChanged(nameof(Levels));
                OnPropertyChanged(nameof(IsLevelEnabled));

                // Because of the inserted entry, this selection is never empty after the list is
                // assigned.
                SelectedLevel = levels?.FirstOrDefault();
            }
        }

        public HangerRodAttachmentViewModel()
        {
            OkCommand = new Command(obj =>
            {
                if (SettingsApplied != null)
                    SettingsApplied?.Invoke(this, GetDataModel());
                else
                    MessageBox.Show($"Ok not defined", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            },
            obj => Type != RodAttachment.NONE && Type != RodAttachment.VARIES);

            CancelCommand = new Command(obj =>
            {
                if (Canceled != null)
                    Canceled?.Invoke(this, null);
                else
                    MessageBox.Show($"Cancel not defined", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }, null);
        }

        private void SetType(RodAttachment type, bool value)
        {
            if (Type == type && !value)
            {
                Type = RodAttachment.NONE;
                return;
            }
            Type = type;
        }
        private void UpdateAttachedTo()
        {
            // Writes the base property directly. Going through the override would call
            // UpdateSelectedValue, which sets a Selected* property, which calls back here without
            // end. NEAREST_STRUCTURE, NONE, or a missing selection all yield INVALID_GUID. Item
            // Values are cast to string here.
            base.AttachedToUniqueId = IsLinkedModel && SelectedLinkedModel != null ? (string)SelectedLinkedModel.Value : 
                IsReferencePlane && SelectedReferencePlane != null ? (string)SelectedReferencePlane.Value : 
                IsLevelAbove && SelectedLevel != null ? (string)SelectedLevel.Value : Constants.INVALID_GUID;
        }
        private void UpdateSelectedValue()
        {
            // Only the list for the active type is searched; if no item matches, that selection
            // becomes null.
            if (IsLinkedModel)
                SelectedLinkedModel = LinkedModels.FirstOrDefault(lm => lm.Value.Equals(AttachedToUniqueId));
            else if (IsReferencePlane)
                SelectedReferencePlane = ReferencePlanes.FirstOrDefault(rp => rp.Value.Equals(AttachedToUniqueId));
            else if (IsLevelAbove)
                SelectedLevel = Levels.FirstOrDefault(l => l.Value.Equals(AttachedToUniqueId));
        }
    }
}
