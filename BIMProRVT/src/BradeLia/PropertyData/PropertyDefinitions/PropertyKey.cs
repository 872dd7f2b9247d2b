/*
 * Identifies a property by a type, a name and a list of extra strings. Keys are compared through a
 * text key built from those three parts. The text is computed lazily on first access and kept
 * afterwards. Changing Type, Name or Data after that does not change Key, equality or the hash
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.PropertyData.PropertyDefinitions
{
    public class PropertyKey : IEqualityComparer<PropertyKey>, IEquatable<PropertyKey>
    {
        public PropertyKey()
        {
            // Example: type "Param", name "Width", data "a" and "b" give "Param|Width|a,b"; null
            // Data gives "Param|Width|".
            _keyInitializer = new Lazy<string>(() =>
            {
                return Type + "|" +
                       Name + "|" +
                       string.Join(",", Data == null ? "" : string.Join(",", this.Data));
            });
        }

        private Lazy<string> _keyInitializer;

        public PropertyKey(string type, string name, List<string> data) : this()
        {
            Type = type;
            Name = name;
            // Null data becomes an empty list, so the key ends with an empty data part.
            Data = data ?? new List<string>();
        }


        public string Type { get; set; }

        public string Name { get; set; }

        public List<string> Data { get; set; }

        public string Key
        {
            get
            {
                return _keyInitializer.Value;
            }
        }
        /// <summary>
        /// One shared instance whose key is "Undefined|&lt;Undefined&gt;|", so any key built from
        /// the same parts equals it.
        /// </summary>
        public static PropertyKey Undefined { get; } = new PropertyKey("Undefined", "<Undefined>", new List<string>());



        #region Additional

        public override bool Equals(object obj)
        {
            return obj is PropertyKey key &&
                    Key.Equals(key.Key);
        }

        public bool Equals(PropertyKey other)
        {
            return other != null &&
                   Key.Equals(other.Key);
        }

        /// <summary>
        /// Built from Key alone, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 990326508 + EqualityComparer<string>.Default.GetHashCode(Key);
        }

        public bool Equals(PropertyKey x, PropertyKey y)
        {
            // Uses the == operator, which handles nulls and then compares Key text.
            return x == y;
        }

        public int GetHashCode(PropertyKey obj)
        {
            return obj.GetHashCode();
        }

        public static bool operator ==(PropertyKey left, PropertyKey right)
        {
            // Two nulls are equal and one null is unequal; otherwise the typed Equals compares Key
            // strings.
            return EqualityComparer<PropertyKey>.Default.Equals(left, right);
        }

        public static bool operator !=(PropertyKey left, PropertyKey right)
        {
            return !(left == right);
        }

        #endregion
    }

}
