/*
 * View model describing one data property: its source kind, name, lookup key, origin and whether
 * it holds a number. Equality and hashing use only Key, while ordering uses PropertyName. Two
 * views can therefore be equal yet compare nonzero, or compare 0 yet be unequal. A display copy of
 * the name is prepared for WPF labels.
 */
using BradeLia.Data;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Views
{
    public class PropertyView : IViewModel, IEquatable<PropertyView>, IComparable<PropertyView>
    {
        /// <summary>
        /// Reads PropertySource.None until a value is set.
        /// </summary>
        public PropertySource PropertySource { get => Get<PropertySource>(nameof(PropertySource), null, PropertySource.None); set => SetNotify(value); }
        public string PropertyName { get => Get<string>(); set => SetNotify(value); }
        public string WPFDispalyValue { get => Get<string>(); set => SetNotify(value); }
        public string Key { get => Get<string>(); set => SetNotify(value); }
        public bool IsNumber { get => Get<bool>(); set => SetNotify(value); }
        /// <summary>
        /// A missing list is created empty on first read, so Components does not start out null.
        /// </summary>
        public List<DataComponent> Components { get => Get<List<DataComponent>>(initialValue: () => new List<DataComponent>()); set => SetNotify(value); }
        public string Source { get => Get<string>(); set => SetNotify(value); }

        public PropertyView()
        {

        }

        public PropertyView(ItemProperty revitProperty, List<DataComponent> components)
        {
            PropertySource = revitProperty.PropertySource;
            PropertyName = revitProperty.PropertyName;
            // Only names starting with "m_" have every underscore doubled, because WPF treats a
            // single underscore as an access-key marker. For example, "m_Size_A" becomes
            // "m__Size__A", so it displays as written.
            WPFDispalyValue = revitProperty.PropertyName.StartsWith("m_") ? revitProperty.PropertyName.Replace("_", "__") : revitProperty.PropertyName;
            Key = revitProperty.Key;
            Source = revitProperty.Source;
            IsNumber = revitProperty.IsNumber;
            Components = components;
        }

        public PropertyView(string propertyName, PropertySource revitPropertyType, string key, string source, bool isNumber, List<DataComponent> components)
        {
            PropertyName = propertyName;
            PropertySource = revitPropertyType;
            WPFDispalyValue = propertyName.StartsWith("m_") ? propertyName.Replace("_", "__") : propertyName;
            Key = key;
            Source = source;
            IsNumber = isNumber;
            Components = components;
        }

        public PropertyView ClonePropertyView()
        {
            // Components gets a new list holding the same items. The display name is rebuilt by
            // the constructor rather than copied.
            return new PropertyView(PropertyName, PropertySource, Key, Source, IsNumber, Components?.ToList());
        }

        #region IEquatable and IHashable
        public override bool Equals(object obj) => Equals(obj as PropertyView);
        /// <summary>
        /// Two views with the same Key are equal whatever their names, sources or components.
        /// </summary>
        public bool Equals(PropertyView other) => other != null && Key == other.Key;
        /// <summary>
        /// Hash uses Key only, matching Equals.
        /// </summary>
        public override int GetHashCode() => 990326508 + EqualityComparer<string>.Default.GetHashCode(Key);

        public static bool operator ==(PropertyView left, PropertyView right) => EqualityComparer<PropertyView>.Default.Equals(left, right);
        public static bool operator !=(PropertyView left, PropertyView right) => !(left == right);
        #endregion
        public int CompareTo(PropertyView other)
        {
            // Names are compared with string.CompareTo, which is culture-sensitive. Equal names
            // give 0 even when the Keys differ.
            if (this.PropertyName == other?.PropertyName)
                return 0;
            else
                return this.PropertyName.CompareTo(other.PropertyName);
        }
    }
}
