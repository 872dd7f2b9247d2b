/*
 * Wraps a PropertyItem that holds either free text or a chosen property, and lists the properties
 * and sources that its item data offers for picking. When the item data is missing, the lists are
 * empty rather than null.
 */
using ContentManager.Settings;
using ContentManager.UI.FormData;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace ContentManager.UI.ViewModels
{
    public class PropertyItem_VM : BradeLia.ViewModels.IViewModel, BradeLia.ViewModels.ViewModel<PropertyItem>
    {
        private PropertyItem Settings { get; }
        public IPropertyItemData PropertyItemData { get; }

        public PropertyItem_VM(PropertyItem settings, IPropertyItemData propertyItemData)
        {
            Settings = settings ?? new PropertyItem();
            PropertyItemData = propertyItemData;

            // The list is copied into the view, so later changes to AvailableProperties do not
            // show up here.
            AvailablePropertiesView = new ListCollectionView(PropertyItemData?.AvailableProperties?.ToList()
                                                             ?? new List<Property_VM>());

            //want a distinct list of all the sources
            AvailableSources = PropertyItemData
                                ?.AvailableProperties
                                ?.Select(x => x.Source)
                                ?.Distinct()
                                ?.OrderBy(x => x)
                                ?.ToList()
                                ?? new List<string>();
        }

        /// <summary>
        /// Each read builds a fresh Property_VM, so FoundInSelection is recomputed against the
        /// current data. Setting null clears the stored property.
        /// </summary>
        public Property_VM Property { get => new Property_VM(Settings.Property, PropertyItemData); set => NotifyPropertyChanged(() => Settings.Property = value?.Settings); }

        public ListCollectionView AvailablePropertiesView { get; }
        public List<string> AvailableSources { get; }

        public bool IsTextEntry { get => Settings.IsTextEntry; set => NotifyPropertyChanged(() => Settings.IsTextEntry = value); }
        public string TextEntry { get => Settings.TextEntry; set => NotifyPropertyChanged(() => Settings.TextEntry = value); }

        public PropertyItem Model => Settings;

        public override string ToString()
        {
            // Text entries show their text; otherwise the property name, or an empty string.
            return IsTextEntry ? TextEntry : (Property?.Name ?? "");
        }
    }
}
