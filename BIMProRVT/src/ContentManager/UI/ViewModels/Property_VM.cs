/*
 * Wraps a Property for display and picking. Equality and hashing go through the wrapped Property,
 * so wrappers built separately for the same property compare equal. This lets them be found in
 * lists and used as keys.
 */
using ContentManager.Settings;
using ContentManager.UI.FormData;
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager.UI.ViewModels
{
    public class Property_VM : BradeLia.ViewModels.IViewModel, IEqualityComparer<Property_VM>, IEquatable<Property_VM>
    {
        /// <summary>
        /// Built with the two-argument constructor, so it is never marked as found in a selection.
        /// </summary>
        public static Property_VM Undefined { get; } = new Property_VM(Property.Undefined, false);
        public Property Settings { get; }

        public Property_VM(Property settings, bool foundInSelection)
        {
            Settings = settings ?? new Property();
            FoundInSelection = foundInSelection;
        }

        public Property_VM(Property settings, IPropertyItemData propertyItemData)
        {
            Settings = settings ?? new Property();

            // The value is assigned through the setter, so change notifications for PropertyKey
            // and Name are raised.
            PropertyKey = Settings.PropertyKey;

            // FoundInSelection is true only when the available properties contain one with an
            // equal key.
            Property_VM foundProperty = propertyItemData?.AvailableProperties?.FirstOrDefault(x => x.PropertyKey.Equals(Settings.PropertyKey));
            FoundInSelection = foundProperty != null;
        }

        public PropertyKey PropertyKey { get => Settings.PropertyKey; set { NotifyPropertyChanged(() => Settings.PropertyKey = value); NotifyPropertyChanged(nameof(Name)); } }
        public string Source { get => Settings.Source; set => NotifyPropertyChanged(() => Settings.Source = value); }
        public string Name { get => PropertyKey?.Name ?? ""; }



        public string Data { get => Get<string>(); set => SetNotify(value); }


        /// <summary>
        /// Can be used to indicate that this item has been found in the selection
        /// (so we can change the class on an expander to be more prominent)
        /// </summary>
        public bool FoundInSelection { get => Get<bool>(); set => SetNotify(value); }

        public override string ToString()
        {
            // For example, name "Width" with source "Type" gives "Width (Type)", and no source
            // gives "Width". A source without a name gives an empty string.
            var name = PropertyKey?.Name ?? "";
            var source = Source ?? "";
            if (string.IsNullOrEmpty(source) && string.IsNullOrEmpty(name)) { return ""; }
            return string.IsNullOrEmpty(source) ? name
                                                : (string.IsNullOrEmpty(name) ? "" : $"{name} ({source})");
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Property_VM);
        }

        public bool Equals(Property_VM other)
        {
            // Two wrappers are equal when the default comparer for Property finds their Settings
            // equal.
            return !(other is null) && EqualityComparer<Property>.Default.Equals(Settings, other.Settings);
        }

        public bool Equals(Property_VM x, Property_VM y)
        {
            // == routes through the default comparer, so two nulls are equal and a single null is
            // not.
            return x == y;
        }

        public override int GetHashCode()
        {
            // The hash uses the same Settings as Equals, so equal wrappers hash alike.
            return -2113213080 + EqualityComparer<Property>.Default.GetHashCode(Settings);
        }

        public int GetHashCode(Property_VM obj)
        {
            return obj.GetHashCode();
        }

        public static bool operator ==(Property_VM left, Property_VM right)
        {
            return EqualityComparer<Property_VM>.Default.Equals(left, right);
        }

        public static bool operator !=(Property_VM left, Property_VM right)
        {
            return !(left == right);
        }
    }
}
