/*
 * Builds the form data for editing a hanger rule: the spacing distributions with their display
 * texts, the offset types, and a nested HangerSelectionFormData that holds the hanger and support
 * lists. The constructor wraps the source hangers in view models and fills Distributions.
 * UpdateHangerSupports and AddHangerSetting then change the nested selection data, whose
 * HangerSupports setter raises change notification.
 */
using HangerWorksPro.Settings;
using HangerWorksPro.ViewModels;
using BradeLia.Maths.Sequences;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro.FormData
{
    public class HangerRuleFormData : IViewModel
    {
        /// <summary>
        /// Null clears the support list, true shows the BradeLia supports, false shows the
        /// application supports.
        /// </summary>
        internal void UpdateHangerSupports(bool? isBradeLiaContent)
        {
            // Each call builds new view models and replaces the whole list, so the setter sees a
            // new value instead of an edited list.
            HangerSelectionFormData.HangerSupports = isBradeLiaContent.HasValue == false ? new List<HangerSupport_ViewModel>() : isBradeLiaContent.Value == true ?
                formData.BradeLiaHangerSupports.Select(x => new HangerSupport_ViewModel(x)).ToList() : formData.ApplicationHangerSupports.Select(x => new HangerSupport_ViewModel(x)).ToList();
        }
        public HangerSelectionFormData HangerSelectionFormData { get; }
        private IHangerFormData formData { get; }
        public Dictionary<SequenceType, string> Distributions
        {
            // Stored through the view model base so that assigning it notifies bindings. The
            // constructor sets it through GetDistributions.
            get => Get<Dictionary<SequenceType, string>>(null);
            set => SetNotify(value);
        }
        public bool RunningAutoHanger { get; }
        /// <summary>
        /// Rebuilt from the enum descriptions on every read.
        /// </summary>
        public Dictionary<OffsetSelectionType, string> OffsetTypes => EnumExtensions.GetDescriptionMap<OffsetSelectionType>();
        public HangerRuleFormData(IHangerFormData formData, bool runningAutoHanger = false)
        {
            this.formData = formData;
            RunningAutoHanger = runningAutoHanger;
            HangerSelectionFormData = new HangerSelectionFormData(formData);
            HangerSelectionFormData.Hangers = new ViewModelCollection<Hanger_ViewModel, Hanger_Settings>(formData.Hangers, x => new Hanger_ViewModel(x));
            GetDistributions();
        }
        public void GetDistributions()
        {
            // None and Even are left out, so the dictionary holds every other SequenceType with
            // its text. For example, MaxedSpacing maps to "or less apart.", which reads as the end
            // of a spacing phrase.
            Distributions = EnumExtensions.GetEnumValues<SequenceType>().Where(x => x != SequenceType.None && x != SequenceType.Even).ToDictionary(x => x, x => getDistributionDisplay(x));
        }
        private string getDistributionDisplay(SequenceType sequenceType)
        {
            // Any value without a case maps to an empty string.
            switch (sequenceType)
            {
                case SequenceType.MaxedSpacing:
                    return "or less apart.";

                case SequenceType.LastEqual:
                    return "or less apart. Final two hangers will have equal spacing.";

                case SequenceType.Even:
                    return "or less apart. All hangers will have equal spacing.";

                case SequenceType.None:
                    return "<None>";

                default:
                    return string.Empty;
            }
        }
        internal void AddHangerSetting(Hanger_Settings hanger)
        {
            // Null input, and settings equal to ones already listed, are ignored, so this method
            // never adds a duplicate. Equality is whatever Hanger_Settings.Equals defines.
            if (hanger == null)
                return;
            if (HangerSelectionFormData.Hangers.Any(x => x.Settings.Equals(hanger)))
                return;
            HangerSelectionFormData.Hangers.Add(new Hanger_ViewModel(hanger));
        }
    }
}
