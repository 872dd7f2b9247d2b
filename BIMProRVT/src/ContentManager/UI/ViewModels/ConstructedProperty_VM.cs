using ContentManager.Settings;
using ContentManager.UI.FormData;
using BradeLia.Common.Enumerations;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager.UI.ViewModels
{
    /// <summary>
    /// One property override: the property it fills and the items its value is built from.
    /// Any edit raises PropertyChanged, so the parameter set holding it can follow.
    /// </summary>
    public class ConstructedProperty_VM : IViewModel, ViewModel<ConstructedProperty>
    {
        private readonly List<ConstructedProperty> defaultPropertyOverrides;

        public ConstructedProperty Settings { get; }

        public ConstructedProperty Model => Settings;

        public IConstructedPropertyData PropertyOverrideData { get; }

        public PropertyKey PropertyToOverride => Settings.PropertyToOverride;

        public Operator Operator
        {
            get => Settings.Operator;
            set => NotifyPropertyChanged(() => Settings.Operator = value);
        }

        public ViewModelCollection<PropertyItem_VM, PropertyItem> PropertyItems { get; }

        /// <summary>
        /// False while the override is being changed by the program rather than by the user.
        /// </summary>
        public bool UserMakingChanges { get; private set; } = true;

        public ConstructedProperty_VM(ConstructedProperty settings, List<ConstructedProperty> defaultPropertyOverrides, IConstructedPropertyData propertyOverrideData)
        {
            Settings = settings ?? new ConstructedProperty();
            this.defaultPropertyOverrides = defaultPropertyOverrides;
            PropertyOverrideData = propertyOverrideData;

            PropertyItems = new ViewModelCollection<PropertyItem_VM, PropertyItem>(Settings.PropertyItems, item => new PropertyItem_VM(item, propertyOverrideData));
            PropertyItems.CollectionChanged += (s, e) => NotifyPropertyChanged(nameof(PropertyItems));
            PropertyItems.AddPropertyChangedEvent(() => NotifyPropertyChanged(nameof(PropertyItems)));
        }

        /// <summary>
        /// Takes the operator and items of the other override, or, when there is none, those of
        /// the default override of the same property. True when anything changed.
        /// </summary>
        public bool Updated(ConstructedProperty_VM other)
        {
            var source = other?.Model ?? defaultPropertyOverrides?.FirstOrDefault(x => x.PropertyToOverride.Equals(PropertyToOverride));
            if (source == null || Settings.IsEqualTo(source))
            {
                return false;
            }

            UserMakingChanges = false;
            try
            {
                Operator = source.Operator;
                PropertyItems.Clear();
                foreach (var item in source.PropertyItems)
                {
                    PropertyItems.Add(item.Clone());
                }
            }
            finally
            {
                UserMakingChanges = true;
            }

            return true;
        }
    }
}
