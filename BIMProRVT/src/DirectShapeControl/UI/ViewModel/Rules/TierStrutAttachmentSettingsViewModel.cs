/*
 * Exposes a TierStrutAttachmentSettings object to the UI with no copy of its own: each property
 * getter reads straight from that object, and each setter writes to it and then raises a
 * property-changed notification so bound controls refresh.
 */
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Rules;
using BradeLia.Maths.Sequences;
using BradeLia.ViewModels;
using System.Collections.Generic;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    public class TierStrutAttachmentSettingsViewModel: IViewModel, ViewModel<TierStrutAttachmentSettings>
    {
        /// <summary>
        /// Model and TierStrutAttachmentSettings return the same wrapped value, so either can be
        /// handed on.
        /// </summary>
        public TierStrutAttachmentSettings Model => TierStrutAttachmentSettings;
        public TierStrutAttachmentSettings TierStrutAttachmentSettings { get; }
        
        public bool IsCustom
        {
            get => TierStrutAttachmentSettings.IsCustom;
            set
            {
                TierStrutAttachmentSettings.IsCustom = value;
                NotifyPropertyChanged(nameof(IsCustom));
            }
        }
        
        public StrutAttachmentOptions StrutAttachmentOption
        {
            get => TierStrutAttachmentSettings.StrutAttachmentOption;
            set
            {
                TierStrutAttachmentSettings.StrutAttachmentOption = value;
                NotifyPropertyChanged(nameof(StrutAttachmentOption));
            }
        }
        /// <summary>
        /// Only replacing the whole list notifies; adding to or removing from the list returned by
        /// the getter changes the settings without any notification.
        /// </summary>
        public List<TierStrutAttachmentOption> TierStrutAttachmentOptions
        {
            get => TierStrutAttachmentSettings.TierStrutAttachmentOptions;
            set
            {
                TierStrutAttachmentSettings.TierStrutAttachmentOptions = value;
                NotifyPropertyChanged(nameof(TierStrutAttachmentOptions));
            }
        }
        
        /// <summary>
        /// No null check: a null argument fails only at the first property access.
        /// </summary>
        public TierStrutAttachmentSettingsViewModel(TierStrutAttachmentSettings tierStrutAttachmentSettings)
        {
            TierStrutAttachmentSettings = tierStrutAttachmentSettings;
        }
    }
}
