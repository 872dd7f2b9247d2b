/*
 * Describes a hanger type by its name, whether it can carry several runs, and which kind of hanger
 * it is, with value equality based on the name and the multi-run flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace HangerWorksPro
{
    public class HangerType
    {
        public bool CanSupportMultiRun { get; set; }
        public string TypeName { get; set; }
        public bool IsFamilyHanger { get; set; }
        public bool IsDirectShapeHanger { get; set; }


        override public bool Equals(object obj)
        {
            // IsFamilyHanger and IsDirectShapeHanger are left out, so two types that differ only
            // in those flags are equal; GetHashCode uses the same two fields to stay consistent.
            if( !( obj is HangerType item) ) { return false; }
            return this.CanSupportMultiRun == item.CanSupportMultiRun && this.TypeName == item.TypeName;
        }
        override public int GetHashCode()
        {
            var hashCode = 1127148293;
            hashCode = hashCode * -1521134295 + CanSupportMultiRun.GetHashCode();
            // The default comparer hashes a null TypeName without throwing, and the
            // multiplications wrap in the default unchecked context.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode( TypeName );
            return hashCode;
        }

        /// <summary>
        /// Copies all four properties, including the two that equality ignores.
        /// </summary>
        public HangerType Clone() => new HangerType() { CanSupportMultiRun = this.CanSupportMultiRun, TypeName = this.TypeName, IsFamilyHanger = this.IsFamilyHanger, IsDirectShapeHanger = this.IsDirectShapeHanger };

    }
}
