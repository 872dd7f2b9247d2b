/*
 * Exposes custom hanger offsets for four fitting groups: cross/junction/tap, elbow/cap,
 * transition/union and other. Each group has an on/off flag paired with an offset length. Every
 * setter writes into the wrapped settings through NotifyPropertyChanged, so the wrapper holds no
 * state of its own. Wrappers over the same settings see each other's edits.
 */
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    public class Offset_Custom_ViewModel : IViewModel
    {
        internal Offset_Custom_Settings Settings { get; }

        public HangerRuleFormData FormData { get; }

        public Offset_Custom_ViewModel(Offset_Custom_Settings settings, HangerRuleFormData formData)
        {
            // A null argument becomes a default settings object held only by this wrapper, so its
            // edits do not reach the offsets settings that supplied null.
            settings = settings ?? new Offset_Custom_Settings();

            Settings = settings;
            FormData = formData;
        }

        public bool Enabled_CrossJunctionTap { get => Settings.Enabled_CrossJunctionTap; set => NotifyPropertyChanged(() => Settings.Enabled_CrossJunctionTap = value); }
        public Length OffsetLength_CrossJunctionTap { get => Settings.OffsetLength_CrossJunctionTap; set => NotifyPropertyChanged(() => Settings.OffsetLength_CrossJunctionTap = value); }

        public bool Enabled_ElbowCap { get => Settings.Enabled_ElbowCap; set => NotifyPropertyChanged(() => Settings.Enabled_ElbowCap = value); }
        public Length OffsetLength_ElbowCap { get => Settings.OffsetLength_ElbowCap; set => NotifyPropertyChanged(() => Settings.OffsetLength_ElbowCap = value); }

        public bool Enabled_TransitionUnion { get => Settings.Enabled_TransitionUnion; set => NotifyPropertyChanged(() => Settings.Enabled_TransitionUnion = value); }
        public Length OffsetLength_TransitionUnion { get => Settings.OffsetLength_TransitionUnion; set => NotifyPropertyChanged(() => Settings.OffsetLength_TransitionUnion = value); }

        public bool Enabled_Other { get => Settings.Enabled_Other; set => NotifyPropertyChanged(() => Settings.Enabled_Other = value); }
        public Length OffsetLength_Other { get => Settings.OffsetLength_Other; set => NotifyPropertyChanged(() => Settings.OffsetLength_Other = value); }
    }
}
