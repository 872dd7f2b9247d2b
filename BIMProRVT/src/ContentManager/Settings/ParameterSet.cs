/*
 * Models a named parameter set as a list of property overrides, each made of an operator and an
 * ordered list of items that are either literal text or references to a property. ParameterSet and
 * Property define equality and hashing by key only, Key for sets and PropertyKey for properties,
 * and their == operators go through EqualityComparer.Default, which reaches the IEquatable Equals.
 * Clone copies the tree downward: set, overrides, items, then property. ConstructedProperty and
 * PropertyItem compare field by field through IsEqualTo instead.
 */
using BradeLia.PropertyData.PropertyDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ContentManager.Settings
{
    public class ParameterSet : IEquatable<ParameterSet>, IEqualityComparer<ParameterSet>
    {
        /// <summary>
        /// Key defaults to a fresh Guid, so each new set is distinct unless Key is assigned, as
        /// Default and Clone do.
        /// </summary>
        public Guid Key { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public const string DefaultName = "<Default>";
        public const string CustomName = "Custom";
        public List<ConstructedProperty> PropertyOverrides { get; set; } = new List<ConstructedProperty>();

        /// <summary>
        /// Default uses Guid.Empty as its key, so any set with that key equals Default whatever its
        /// name or overrides.
        /// </summary>
        public static ParameterSet Default { get; } = new ParameterSet() { Name = DefaultName, Key = Guid.Empty };

        public bool Equals(ParameterSet x, ParameterSet y)
        {
            return x.Equals(y);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ParameterSet);
        }

        public bool Equals(ParameterSet other)
        {
            // Only Key decides equality; Name and PropertyOverrides play no part, so an edited set
            // still equals its unedited source.
            return other is null ? false : Key.Equals(other.Key);
        }

        public int GetHashCode(ParameterSet obj)
        {
            return obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            return 990326508 + Key.GetHashCode();
        }

        /// <summary>
        /// EqualityComparer.Default deals with nulls before calling Equals: two nulls are equal,
        /// one null is not.
        /// </summary>
        public static bool operator ==(ParameterSet left, ParameterSet right)
        {
            return EqualityComparer<ParameterSet>.Default.Equals(left, right);
        }

        public static bool operator !=(ParameterSet left, ParameterSet right)
        {
            return !(left == right);
        }

        public ParameterSet Clone()
        {
            // The copy keeps the same Key, so it compares equal to the source while its overrides
            // can be edited separately.
            var ps = new ParameterSet() { Key = Key, Name = Name };

            PropertyOverrides.ForEach(x =>
            {
                ps.PropertyOverrides.Add(x.Clone());
            });
            
            return ps;
        }
    }

    public class ConstructedProperty
    {
        public PropertyKey PropertyToOverride { get; set; }
        public BradeLia.Common.Enumerations.Operator Operator { get; set; }
        public List<PropertyItem> PropertyItems { get; set; } = new List<PropertyItem>();
        /// <summary>
        /// Sum and Multiply mark a value computed from the items; every other operator does not.
        /// </summary>
        public bool IsMathematicallyConstructed => Operator == BradeLia.Common.Enumerations.Operator.Sum || Operator == BradeLia.Common.Enumerations.Operator.Multiply;

        public ConstructedProperty Clone()
        {
            var cp = new ConstructedProperty()
            {
                Operator = Operator,
                PropertyToOverride = PropertyToOverride
            };

            PropertyItems
            .ForEach(x =>
            {
                cp.PropertyItems
                .Add(x.Clone());
            });

            return cp;
        }

        /// <summary>
        /// The comparison covers Operator and the ordered items; PropertyToOverride is not part of
        /// it.
        /// </summary>
        internal bool IsEqualTo(ConstructedProperty other)
        {
            if (other == null)
            {
                return false;
            }

            if (Operator != other.Operator)
            {
                return false;
            }

            return this.PropertiesItemsAreEqual(other?.PropertyItems);
        }

        internal bool PropertiesItemsAreEqual(List<PropertyItem> otherItems)
        {
            // Order matters: items [A, B] against [B, A] fail at index 0 even though they hold the
            // same members.
            if (PropertyItems?.Count != otherItems?.Count)
            {
                return false;
            }

            for (int i = 0; i < PropertyItems.Count; i++)
            {
                var other = otherItems[i];

                if (!PropertyItems[i].IsEqualTo(other))
                {
                    return false;
                }
            }

            return true;
        }
    }

    public class Property : IEqualityComparer<Property>, IEquatable<Property>
    {
        public PropertyKey PropertyKey { get; set; } = new PropertyKey();
        public string Source { get; set; }

        /// <summary>
        /// Shared sentinel keyed by PropertyKey.Undefined; Source is ignored by equality, so any
        /// property with that key equals it.
        /// </summary>
        public static Property Undefined { get; } = new Property() { Source = "Undefined", PropertyKey = PropertyKey.Undefined };

        public Property Clone()
        {
            return new Property()
            {
                PropertyKey = PropertyKey,
                Source = Source
            };
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Property);
        }

        public bool Equals(Property other)
        {
            // Equality rests on PropertyKey alone; Source is ignored.
            return other != null &&
                   EqualityComparer<PropertyKey>.Default.Equals(PropertyKey, other.PropertyKey);
        }

        public bool Equals(Property x, Property y)
        {
            // Goes through operator ==, and so through EqualityComparer, which deals with null
            // arguments.
            return x == y;
        }

        public override int GetHashCode()
        {
            return -1811062449 + EqualityComparer<PropertyKey>.Default.GetHashCode(PropertyKey);
        }

        public int GetHashCode(Property obj)
        {
            return obj.GetHashCode();
        }

        public static bool operator ==(Property left, Property right)
        {
            return EqualityComparer<Property>.Default.Equals(left, right);
        }

        public static bool operator !=(Property left, Property right)
        {
            return !(left == right);
        }
    }

    public class PropertyItem
    {
        public Property Property { get; set; }
        public bool IsTextEntry { get; set; }
        public string TextEntry { get; set; }

        public PropertyItem Clone()
        {
            return new PropertyItem()
            {
                Property = this.Property?.Clone(),
                TextEntry = TextEntry,
                IsTextEntry = IsTextEntry
            };
        }

        internal bool IsEqualTo(PropertyItem other)
        {
            // The Property check uses ==, so it matches by PropertyKey and deals with nulls, while
            // text is compared as plain strings.
            return this.IsTextEntry == other.IsTextEntry
                && this.TextEntry == other.TextEntry
                && this.Property == other.Property;
        }
    }
}
