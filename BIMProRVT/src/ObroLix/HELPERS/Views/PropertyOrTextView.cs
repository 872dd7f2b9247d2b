/*
 * View model for one entry in an ordered list, where each entry is either free text or a reference
 * to a data property. IsTextEntry picks which half is meaningful. DisplayValue and IsSummable read
 * the text when it is set and otherwise read the PropertyView. Setters raise change notifications,
 * and some also notify the derived properties that depend on them.
 */
using BradeLia.Data;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ObroLix.HELPERS.Views
{
    public class PropertyOrTextView : IViewModel, IComparable<PropertyOrTextView>
    {
        public int Order { get => Get<int>(); set => SetNotify(value); }
        public bool IsTextEntry { get => Get<bool>(); set => SetNotify(value); }
        /// <summary>
        /// Also raises a change for DisplayValue, which shows this text for text entries.
        /// </summary>
        public string TextEntryValue { get => Get<string>(); set => SetNotify(value, nameof(DisplayValue)); }
        /// <summary>
        /// Also raises a change for Source, which is read through Property.
        /// </summary>
        public PropertyView Property { get => Get<PropertyView>(); set => SetNotify(value, nameof(Source)); }
        public string Source => Property?.Source;

        public PropertyOrTextView ClonePropertyOrTextView()
        {
            // Property is cloned rather than shared, so editing the copy's property does not
            // change the original.
            return new PropertyOrTextView()
            {
                TextEntryValue = TextEntryValue,
                IsTextEntry = IsTextEntry,
                Order = Order,
                Property = Property?.ClonePropertyView(),
            };
        }

        public PropertyOrTextView()
        {
        }

        public PropertyOrTextView(string textEntryValue)
        {
            IsTextEntry = true;
            TextEntryValue = textEntryValue;
        }

        public PropertyOrTextView(PropertyView propertyView)
        {
            IsTextEntry = false;
            Property = propertyView;
        }

        public PropertyOrTextView(ItemProperty property, List<DataComponent> components)
        {
            IsTextEntry = false;
            Property = new PropertyView(property.PropertyName, property.PropertySource, property.Key, property.Source, property.IsNumber, components);
        }

        public PropertyOrTextView(string propertyName, PropertySource propertyType, string key, string source, bool isSummable, List<DataComponent> components)
        {
            IsTextEntry = false;
            Property = new PropertyView(propertyName, propertyType, key, source, isSummable, components);
        }

        /// <summary>
        /// Ordering goes only by Property, so text entries, whose Property is null, compare equal
        /// to each other; a text entry sorts before a property entry.
        /// </summary>
        public int CompareTo(PropertyOrTextView other)
        {
            // PropertyView equality goes by Key, so two different property entries with the same
            // Key also compare 0. When other is null, this returns 0 if Property is null and 1
            // otherwise.
            if (this.Property == other?.Property)
                return 0;
            else if (Property == null)
                return -1;
            else if (other?.Property == null)
                return 1;
            else
                return Property.CompareTo(other.Property);
        }

        [XmlIgnore]
        public string DisplayValue => IsTextEntry ? TextEntryValue : Property.PropertyName;

        [XmlIgnore]
        public bool IsSummable => IsTextEntry ? false : Property?.IsNumber == true;

    }
}
