/*
 * Describes a fabrication custom-data field: a FieldDefinition whose category and source type are
 * fixed constants, identified also by a numeric Id that feeds its equality, hash and display key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BradeLia.Data
{
    public class CustomDataDefinition : FieldDefinition
    {
        [JsonProperty(PropertyName = "custom_data_id")]
        public int Id { get; set; }

        /// <summary>
        /// The setter discards assigned values, so every instance reports the same category, and
        /// base equality in effect reduces to Name and StorageType.
        /// </summary>
        public override string CategoryName
        {
            get { return "Fabrication Parts"; }
            set {  }
        }

        public override string SourceType
        {
            get { return "Custom Data"; }
            set { }
        }

        internal string Key
        {
            get
            {
                // Example: Name "Gauge" and Id 12 give "Gauge(12)"; an Id of zero or less, or a
                // blank Name, gives an empty string.
                if (Id > 0 && !string.IsNullOrWhiteSpace(Name))  return Name + "(" + Id.ToString() + ")";
                return string.Empty;
            }
        }

        public CustomDataDefinition() { }

        public CustomDataDefinition(int id, string datatype, string name)
        {
            Id = id;
            StorageType = datatype;
            Name = name;
        }

        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                var other = obj as CustomDataDefinition;
                if (other != null) return Id.Equals(other.Id);
            }
            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = base.GetHashCode();
            return (hashCode * -1521134295) + EqualityComparer<int>.Default.GetHashCode(Id);
        }
    }
}
