/*
 * Identifies a two-rod hanger entry by its type and size. Equality and hashing are built on those
 * two strings.
 */
using System;

namespace DirectShapeManagement.Models.TwoRodsSinglePipeSettings
{
    public class BillOfMaterial_HangerTwoRodsMonoPipeSettings
    {
        public String HangerType { get; set; }

        public String HangerSize { get; set; }

        /// <summary>
        /// Static object.Equals treats two null strings as equal, so two entries with no type and
        /// no size are equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var otherModel = obj as BillOfMaterial_HangerTwoRodsMonoPipeSettings;
            if (otherModel == null)
                return false;

            if (!Equals(this.HangerType, otherModel.HangerType))
                return false;

            if (!Equals(this.HangerSize, otherModel.HangerSize))
                return false;

            return true;
        }

        public override Int32 GetHashCode()
        {
            unchecked
            {
                var hash = 19;
                // The result is 437 plus the hash of HangerType when it is non-null, otherwise 437
                // plus the hash of HangerSize. It is 0 when both are null.
                return hash * 23 + this.HangerType?.GetHashCode()
                       ?? hash * 23 + this.HangerSize?.GetHashCode()
                       ?? 0;
            }
        }
    }
}
