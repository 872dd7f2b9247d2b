/*
 * Backs a rod attachment dialog: four boolean properties are views of the inherited Type, and
 * three item lists supply the candidate targets for linked model, reference plane and level.
 * Choosing a type or a list item recomputes the inherited AttachedToUniqueId from the matching
 * selection. Assigning AttachedToUniqueId from outside works the other way and selects the list
 * item whose value equals it, so the lists should be assigned first. OK hands the result to
 * SettingsApplied and Cancel raises Canceled.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.SelectLists;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EvteRex.Commands;

namespace DirectShapeControl.UI.ViewModel
{
    public class HangerRodAttachmentViewModel : RodAttachmentSettings
    {
        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Each flag reads true only while Type equals its own value, so at most one is true at a
        /// time; setting a flag to true assigns that type.
        /// </summary>
        public bool IsNearestStructure
        {
            get { return Type == RodAttachment.NEAREST_STRUCTURE; }
            set
            {
                SetType(RodAttachment.NEAREST_STRUCTURE, value);
            }
        }
        public bool IsLinkedModel
        {
            get { return Type == RodAttachment.LINKED_MODEL; }
            set
            {
                SetType(RodAttachment.LINKED_MODEL, value);
            }
        }
        public bool IsLevelAbove
        {
            get { return Type == RodAttachment.LEVEL_ABOVE; }
            set
            {
                SetType(RodAttachment.LEVEL_ABOVE, value);
            }
        }
        public bool IsReferencePlane
        {
            get { return Type == RodAttachment.REFERENCE_PLANE; }
            set
            {
                SetType(RodAttachment.REFERENCE_PLANE, value);
            }
        }

        /// <summary>
        /// A null list and an empty list both leave the matching choice disabled.
        /// </summary>
        public bool IsLinkedModelEnabled => linkedModels?.Any() ?? false;
        public bool IsReferencePlaneEnabled => referencePlanes?.Any() ?? false;
        public bool IsLevelEnabled => levels?.Any() ?? false;

        List<DefaultItem> linkedModels;
        List<DefaultItem> referencePlanes;
        List<DefaultItem> levels;

        private DefaultItem selectedLinkedModel;
        private DefaultItem selectedReferencePlane;
        private DefaultItem selectedLevel;

        /// <summary>
        /// One assignment can turn one flag off and another on, so all four are re-announced before
        /// the attached id is recomputed for the new type.
        /// </summary>
        public override RodAttachment Type
        {
            get { return base.Type; }
            set { base.Type = value;
                OnPropertyChanged(nameof(IsNearestStructure));
                OnPropertyChanged(nameof(IsLinkedModel));
                OnPropertyChanged(nameof(IsLevelAbove));
                OnPropertyChanged(nameof(IsReferencePlane));
                UpdateAttachedTo();
            }
        }
        /// <summary>
        /// Outside assignments pass through UpdateSelectedValue, which can leave a different id
        /// stored than the one assigned.
        /// </summary>
        public override string AttachedToUniqueId
        {
            get { return base.AttachedToUniqueId; }
            set
            {
                base.AttachedToUniqueId = value;
                UpdateSelectedValue();
            }
        }

        public DefaultItem SelectedLinkedModel
        {
            get { return selectedLinkedModel; }
            set
            {
                // The field is assigned before UpdateAttachedTo so that the id is read from the
                // new item.
                selectedLinkedModel = value;
                UpdateAttachedTo();
                OnPropertyChanged("SelectedLinkedModel");
            }
        }
        public List<DefaultItem> LinkedModels
        {
            // Each read returns a new list, so callers cannot change the stored list through it.
            get { return linkedModels?.ToList();  }
            set { linkedModels = value;
                OnPropertyChanged("LinkedModels");
                OnPropertyChanged(nameof(IsLinkedModelEnabled));
                // Assigning a list selects its first item, or null when it is empty, which updates
                // the attached id in turn; the value must be non-null.
                SelectedLinkedModel = linkedModels.FirstOrDefault();
            }
        }
        public DefaultItem SelectedReferencePlane
        {
            get { return selectedReferencePlane; }
            set
            {
                selectedReferencePlane = value;
                UpdateAttachedTo();
                OnPropertyChanged("SelectedReferencePlane");
            }
        }
        public List<DefaultItem> ReferencePlanes
        {
            get { return referencePlanes?.ToList(); }
            set { referencePlanes = value;
                OnPropertyChanged("ReferencePlanes");
                OnPropertyChanged(nameof(IsReferencePlaneEnabled));
                SelectedReferencePlane = referencePlanes.FirstOrDefault();
            }
        }
        public DefaultItem SelectedLevel
        {
            get { return selectedLevel; }
            set
            {
                selectedLevel = value;
                UpdateAttachedTo();
                OnPropertyChanged("SelectedLevel");
            }
        }
        public List<DefaultItem> Levels
        {
            get { return levels?.ToList(); }
            set
            {
                // Copying the incoming list keeps the "(Automatic)" insertion out of the caller's
                // list.
                levels = value.ToList();
                // Prepends an "(Automatic)" entry carrying INVALID_GUID unless an item already has
                // that value, so the list is never empty, IsLevelEnabled reads true and the
                // default selection stores INVALID_GUID.
                if(!levels.Select(l => l.Value).Contains(Constants.INVALID_GUID))
                {
                    levels.Insert(0, new DefaultItem("(Automatic)", Constants.INVALID_GUID));
                }
                OnPropertyChanged("Levels");
                OnPropertyChanged(nameof(IsLevelEnabled));
                SelectedLevel = levels.FirstOrDefault();
            }
        }

        public HangerRodAttachmentViewModel()
        {
            OkCommand = new Command(obj =>
            {
                if(SettingsApplied != null)
                {
                    // The event argument is the result of GetDataModel, not this view model.
                    SettingsApplied?.Invoke(this, GetDataModel());
                }
                else
                {
                    MessageBox.Show("Ok not defined", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            },
                (obj) => Type != RodAttachment.NONE && Type != RodAttachment.VARIES);

            CancelCommand = new Command(obj =>
            {
                if (Canceled != null)
                {
                    Canceled?.Invoke(this, null);
                }
                else
                {
                    MessageBox.Show("Cancel not defined", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            });
        }

        private void SetType(RodAttachment type, bool value)
        {
            // Clearing the flag of the current type resets Type to NONE.
            if(Type == type && !value)
            {
                Type = RodAttachment.NONE;
            }
            else
            {
                Type = type;
            }
        }

        public EventHandler<RodAttachmentSettings> SettingsApplied;

        public EventHandler Canceled;

        /// <summary>
        /// Writes base.AttachedToUniqueId directly, bypassing the override, so UpdateSelectedValue
        /// is not re-entered; NEAREST_STRUCTURE, NONE, VARIES or a missing selection all store
        /// INVALID_GUID.
        /// </summary>
        void UpdateAttachedTo()
        {
            if(IsLinkedModel && SelectedLinkedModel != null)
            {
                base.AttachedToUniqueId = (string)SelectedLinkedModel.Value;
            }
            else if(IsReferencePlane && SelectedReferencePlane != null)
            {
                base.AttachedToUniqueId = (string)SelectedReferencePlane.Value;
            }
            else if(IsLevelAbove && SelectedLevel != null)
            {
                base.AttachedToUniqueId = (string)SelectedLevel.Value;
            }
            else
            {
                base.AttachedToUniqueId = Constants.INVALID_GUID;
            }
        }
        /// <summary>
        /// Example: with LINKED_MODEL chosen, assigning an id that no linked model carries makes
        /// SelectedLinkedModel null, whose setter runs UpdateAttachedTo and stores INVALID_GUID;
        /// under other types the assigned id stays. The current type's list must be non-null.
        /// </summary>
        void UpdateSelectedValue()
        {
            if (IsLinkedModel)
            {
                SelectedLinkedModel = LinkedModels.FirstOrDefault(lm => lm.Value.Equals(AttachedToUniqueId));
            }
            else if (IsReferencePlane)
            {
                SelectedReferencePlane = ReferencePlanes.FirstOrDefault(rp => rp.Value.Equals(AttachedToUniqueId));
            }
            else if (IsLevelAbove)
            {
                SelectedLevel = Levels.FirstOrDefault(l => l.Value.Equals(AttachedToUniqueId));
            }
        }
    }
}
