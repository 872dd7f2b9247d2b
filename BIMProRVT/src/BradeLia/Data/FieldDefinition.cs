/*
 * Base for field descriptions read from JSON or XML. The XmlInclude attributes let XmlSerializer
 * handle the three derived types through this base, and equality and hashing use only
 * CategoryName, Name and StorageType, ignoring SourceType.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BradeLia.Data
{
    [XmlInclude(typeof(ParameterDefinition))]
    [XmlInclude(typeof(PropertyDefinition))]
    [XmlInclude(typeof(CustomDataDefinition))]
    public abstract class FieldDefinition : BradeLia.Common.Interfaces.IFieldDefinition
    {
        [JsonProperty(PropertyName = "category_name")]
        public virtual string CategoryName { get; set; }

        [JsonProperty(PropertyName = "source_type")]
        public virtual string SourceType { get; set; }

        [JsonProperty(PropertyName = "storage_type")]
        public string StorageType { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as FieldDefinition;
            if (other != null)
            {
                // Each comparison starts from this object's value, so a null CategoryName, Name or
                // StorageType here makes the result false, even when the other side is null too;
                // the string comparison is ordinal and case-sensitive.
                if ((CategoryName?.Equals(other.CategoryName) ?? false) &&
                    (Name?.Equals(other.Name) ?? false) &&
                    (StorageType?.Equals(other.StorageType) ?? false))
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the same three fields that Equals checks by multiply-and-add, so equal
            // objects get equal hashes; a null field contributes zero.
            var hashCode = -1296319296;
            hashCode = hashCode * -1521134295 +
                       System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(CategoryName);
            hashCode = hashCode * -1521134295 +
                       System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 +
                       System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(StorageType);
            return hashCode;
        }
    }
}
