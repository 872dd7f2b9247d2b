/*
 * Wraps hanger support settings so name and ID can be bound and edited, with edits written into
 * the wrapped settings; two wrappers are equal when name and ID match, whatever settings instance
 * each wraps.
 */
using HangerWorksPro.Settings;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace HangerWorksPro.ViewModels
{
    public class HangerSupport_ViewModel : IViewModel
    {
        internal HangerSupport_Settings Settings { get; set; }

        internal bool IsFamily { get; }

        public HangerSupport_ViewModel(HangerSupport_Settings hangerSupport_Settings)
        {
            // A null argument becomes a default settings object held only by this wrapper.
            hangerSupport_Settings = hangerSupport_Settings ?? new HangerSupport_Settings();

            Settings = hangerSupport_Settings;
        }

        public string Name
        {
            get => Settings.Name;
            set => NotifyPropertyChanged(() => Settings.Name = value);
        }

        public int ID
        {
            get => Settings.ID;
            set => NotifyPropertyChanged(() => Settings.ID = value);
        }

        public override bool Equals(object obj)
        {
            return obj is HangerSupport_ViewModel model &&
                Name == model.Name &&
                ID == model.ID;
        }

        /// <summary>
        /// Combines the same two fields Equals compares, so equal wrappers hash alike; a null Name
        /// contributes 0 through the default string comparer.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1997165910;
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<int>.Default.GetHashCode(ID);
            return hashCode;
        }
    }
}
