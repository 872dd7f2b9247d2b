/*
 * Describes one family, type and category combination with a custom item id and connector count,
 * plus a form type and a calculated form type. Equality and hashing use the calculated form type
 * and the five identifying values but not FormType. Two definitions that differ only in FormType
 * therefore collapse into one key in a dictionary or set.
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
        /// Neither form type is set here; both stay null until assigned.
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
            // Strings compare ordinally and case-sensitively, and two nulls count as equal.
            return obj is FormTypeMapperDefinition definition &&
                   CalculatedFormType == definition.CalculatedFormType &&
                   FamilyName == definition.FamilyName &&
                   TypeName == definition.TypeName &&
                   Category == definition.Category &&
                   ItemCustomId == definition.ItemCustomId &&
                   ConnectorCount == definition.ConnectorCount;
        }

        public bool Equals(FormTypeMapperDefinition other)
        {
            // Routes through the object overload, so a null argument yields false.
            return Equals((object)other);
        }

        public override int GetHashCode()
        {
            // Combines exactly the fields Equals compares, so equal definitions get equal hashes;
            // null strings contribute zero through EqualityComparer.Default. Changing a field
            // after insertion into a hashed collection changes the hash.
            int hashCode = -552315837;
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
