using ContentManager.Settings;
using ContentManager.UI.FormData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager.UI.ViewModels
{
    /// <summary>
    /// Wraps a ParameterSet for display and editing, with equality by Key only.
    /// </summary>
    public class ParameterSet_VM : BradeLia.ViewModels.IViewModel, BradeLia.ViewModels.ViewModel<ParameterSet>
    {
        public ParameterSet Settings { get; set; }
        private List<ConstructedProperty> defaultPropertyOverrides { get; }

        public ParameterSet_VM(ParameterSet settings)
        {
            // A null set becomes an empty ParameterSet, so Name and Key always have a backing
            // object.
            Settings = settings ?? new ParameterSet();
        }

        /// <summary>
        /// Updated indicates that the values have already been updated, so set the updated to true straight away
        /// </summary>
        public bool ParameterSetUpdated { get; } = true;

        public ParameterSet_VM(ParameterSet settings, List<ConstructedProperty> defaultPropertyOverrides, IConstructedPropertyData propertyOverrideData)
        {
            Settings = settings ?? new ParameterSet();
            this.defaultPropertyOverrides = defaultPropertyOverrides;

            // This uses Settings, so a null settings falls back to the empty set above.
            PropertyOverrides = new BradeLia.ViewModels.ViewModelCollection<ConstructedProperty_VM, ConstructedProperty>(
                                    Settings.PropertyOverrides,
                                    propertyOverride =>
                                    new ConstructedProperty_VM(propertyOverride,
                                                               defaultPropertyOverrides,
                                                               propertyOverrideData));
        }

        public bool Delete { get; set; }

        public string Name
        {
            get => Settings.Name;
            set => NotifyPropertyChanged(() => Settings.Name = value);
        }

        public Guid Key
        {
            get => Settings.Key;
            set => NotifyPropertyChanged(() => Settings.Key = value);
        }

        public BradeLia.ViewModels.ViewModelCollection<ConstructedProperty_VM,
                                                    ConstructedProperty> PropertyOverrides { get; set; }

        public ParameterSet Model => Settings;

        public override bool Equals(object obj)
        {
            if (obj is ParameterSet_VM paramSet)
            {
                // Two view models wrapping different objects with the same Key are equal, matching
                // GetHashCode.
                return Key.Equals(paramSet.Key);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return 990326508 + Key.GetHashCode();
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        /// <summary>
        /// Updates the parameter set based on the content overrides proivded
        /// 
        /// Parameter set will update for properties that exist in this set, if content override has them
        /// 
        /// Will not remove any that are not there (so we don't lose the other formatting options (such as colour), and so set is still usable outside of content)
        /// </summary>
        /// <param name="contentOverride"></param>
        public void UpdateFromContentOverride(ContentOverride_VM contentOverride)
        {
            // Only properties already in this set are updated, and none are added or removed, so
            // options such as colour stay intact.
            bool anyUpdates = false;

            foreach (var propertyOverride in PropertyOverrides)
            {
                var foundInContentOverride = contentOverride.PropertyOverrides.FirstOrDefault(x => x.PropertyToOverride.Equals(propertyOverride.PropertyToOverride));

                if (foundInContentOverride != null && propertyOverride.Updated(foundInContentOverride))
                {
                    anyUpdates = true;
                }
            }

            if (anyUpdates) { NotifyPropertyChanged(nameof(ParameterSetUpdated)); }
        }
    }
}
