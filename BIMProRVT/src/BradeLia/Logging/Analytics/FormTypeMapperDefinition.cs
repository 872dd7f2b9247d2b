/*
 * Describes one element's family, type, category, custom item id and connector count, plus a form
 * type, with value equality so definitions can be compared or used as keys in hashed collections.
 * Equality and the hash both use CalculatedFormType and the five identifying fields but ignore
 * FormType, so two definitions that differ only in FormType count as equal.
 */
using System;
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics
{
    public class FormTypeMapperDefinition : IEquatable<FormTypeMapperDefinition>
    {
        public string FormType { get; set; }
        public string CalculatedFormType { get; set; }
        public string FamilyName { get; set; }
        public string TypeName { get; set; }
        public string Category { get; set; }
        public int ItemCustomId { get; set; }
        public int ConnectorCount { get; set; }

        /// <summary>
        /// FormType and CalculatedFormType stay null until they are set after construction.
        /// </summary>
        public FormTypeMapperDefinition(string familyName, string typeName, string category, int itemCustomId = 0, int connectorCount = 0)
        {
            this.FamilyName = familyName;
            this.TypeName = typeName;
            this.Category = category;
            this.ItemCustomId = itemCustomId;
            this.ConnectorCount = connectorCount;
        }

        public override bool Equals(object obj)
        {
            var other = obj as FormTypeMapperDefinition;
            return other != null &&
                   CalculatedFormType == other.CalculatedFormType &&
                   FamilyName == other.FamilyName &&
                   TypeName == other.TypeName &&
                   Category == other.Category &&
                   ItemCustomId == other.ItemCustomId &&
                   ConnectorCount == other.ConnectorCount;
        }

        /// <summary>
        /// Casting to object routes to the override above, which returns false for null.
        /// </summary>
        public bool Equals(FormTypeMapperDefinition other) => Equals((object)other);

        public override int GetHashCode()
        {
            // Each field's hash is folded in by multiplying the running value and adding that
            // hash, with overflow wrapping in an unchecked context. Null strings hash to 0 through
            // the default comparer.
            var hashCode = -552315837;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CalculatedFormType);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FamilyName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TypeName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Category);
            hashCode = hashCode * -1521134295 + ItemCustomId.GetHashCode();
            hashCode = hashCode * -1521134295 + ConnectorCount.GetHashCode();
            return hashCode;
        }
    }
}
