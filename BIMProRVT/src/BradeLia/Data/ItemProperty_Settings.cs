/*
 * Stores the identity of a property, its Key and PropertyName, with public setters and a
 * parameterless constructor; equality and hashing use Key alone.
 */
using BradeLia.Data;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BradeLia.Data
{
    public class ItemProperty_Settings : IEquatable<ItemProperty_Settings>
    {
        internal const string NoKeyProperty = "#NoKeyProperty#";

        public ItemProperty_Settings() { }

        public ItemProperty_Settings(ItemProperty itemProperty)
        {
            // Reading Key may build the property's key definition if it has not been computed yet.
            Key = itemProperty.Key;
            PropertyName = itemProperty.PropertyName;
        }

        public string Key { get; set; }
        public string PropertyName { get; set; }


        public override bool Equals(object obj)
        {
            var propIdentity = obj as ItemProperty_Settings;
            return propIdentity != null && Key == propIdentity.Key;
        }

        public override int GetHashCode()
        {
            // Uses the same formula as ItemProperty.GetHashCode, so a settings object and a
            // property with the same Key hash alike, though the two never compare equal.
            return 990326508 + EqualityComparer<string>.Default.GetHashCode(Key);
        }

        public static bool operator ==(ItemProperty_Settings left, ItemProperty_Settings right)
        {
            return EqualityComparer<ItemProperty_Settings>.Default.Equals(left, right);
        }

        public static bool operator !=(ItemProperty_Settings left, ItemProperty_Settings right)
        {
            return !(left == right);
        }

        public bool Equals(ItemProperty_Settings other)
        {
            return other != null &&
                   this.Key == other.Key;
        }
    }
}
