/*
 * Describes a Revit parameter field. Besides the base name, category and storage type, it carries
 * the parameter's name, built-in name, shared GUID, owner type, parameter type and units type, and
 * its SourceType always reads "Parameter". Equality and hashing cover all of these except
 * UnitsType, and SetIds replaces the three identifiers afterwards.
 */
using System;
using System.Collections.Generic;


namespace BradeLia.Data
{
    public class ParameterDefinition : FieldDefinition
    {
        /// <summary>
        /// The setter ignores assigned values, so the constant survives any assignment.
        /// </summary>
        public override string SourceType
        {
            get { return "Parameter"; }
            set { }
        }

        public string BuiltInParameterName { get; set; }
        public string ParameterName { get; set; }
        public Guid SharedParameterGuid { get; set; }
        public string ParameterType { get; set; }

        public string OwnerType { get; set; }

        public string UnitsType { get; set; }
        

        /// <summary>
        /// Runs the six-argument constructor first, then records the owner type.
        /// </summary>
        public ParameterDefinition(string name, string catName, string storagetype, string parameterName, string builtInParameterName, Guid sharedParameterGuid, string ownerType) : this(name, catName, storagetype, parameterName, builtInParameterName, sharedParameterGuid)
        {
            OwnerType = ownerType;
        }

        /// <summary>
        /// ParameterType and UnitsType stay null here and have to be set separately.
        /// </summary>
        public ParameterDefinition(string name, string catName, string storagetype, string parameterName, string builtInParameterName, Guid sharedParameterGuid)
        {
            CategoryName = catName;
            StorageType = storagetype;
            Name = name;

            ParameterName = parameterName;
            BuiltInParameterName = builtInParameterName;
            SharedParameterGuid = sharedParameterGuid;
        }

        public ParameterDefinition() {}

        /// <summary>
        /// UnitsType and ParameterType are copied along with the identifiers and owner type.
        /// </summary>
        public ParameterDefinition Clone()
        {
            return new ParameterDefinition()
            {
                CategoryName = this.CategoryName,
                StorageType = this.StorageType,
                Name = this.Name,
                ParameterName = this.ParameterName,
                BuiltInParameterName = this.BuiltInParameterName,
                SharedParameterGuid = this.SharedParameterGuid,
                OwnerType = this.OwnerType,
                ParameterType = this.ParameterType,
                UnitsType = this.UnitsType
            };
        }

        /// <summary>
        /// Changes fields that Equals and GetHashCode use, so call it before the object goes into a
        /// hashed collection, not while it is there.
        /// </summary>
        public void SetIds(string parameterName, string builtInParameterName, Guid sharedParameterGuid)
        {
            ParameterName = parameterName;
            BuiltInParameterName = builtInParameterName;
            SharedParameterGuid = sharedParameterGuid;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ParameterDefinition;
            // The base check already requires non-null, equal CategoryName, Name and StorageType.
            // UnitsType is left out, so two definitions that differ only in units compare equal,
            // and a Clone equals its source whenever the three base fields are non-null.
            if (other != null && base.Equals(obj) &&
                StorageType == other.StorageType &&
                Name == other.Name &&
                BuiltInParameterName == other.BuiltInParameterName &&
                ParameterName == other.ParameterName &&
                SharedParameterGuid.Equals(other.SharedParameterGuid) &&
                ParameterType == other.ParameterType &&
                OwnerType == other.OwnerType)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            var hashCode = -1031336281;
            // Folds in the base hash and then each field that Equals compares, again leaving out
            // UnitsType, so equal objects hash alike.
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(StorageType);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(BuiltInParameterName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ParameterName);
            hashCode = hashCode * -1521134295 + SharedParameterGuid.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ParameterType);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OwnerType);
            return hashCode;
        }
    }
}
