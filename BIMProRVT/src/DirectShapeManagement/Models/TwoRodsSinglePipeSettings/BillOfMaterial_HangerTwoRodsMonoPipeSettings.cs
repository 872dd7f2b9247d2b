/*
 * Identifies a hanger entry by type and size, with equality on both fields and a hash built from
 * them.
 */
using System;

namespace DirectShapeManagement.Models.TwoRodsSinglePipeSettings
{
    public class BillOfMaterial_HangerTwoRodsMonoPipeSettings
    {
        public string HangerType { get; set; }
        public string HangerSize { get; set; }
        public override bool Equals(object obj)
        {
            var hgrtwomonosettings = obj as BillOfMaterial_HangerTwoRodsMonoPipeSettings;
            if (hgrtwomonosettings == null) return false;
            return string.Equals(HangerType, hgrtwomonosettings.HangerType)
                && string.Equals(HangerSize, hgrtwomonosettings.HangerSize);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hash is 437 plus HangerType's hash, else 437 plus HangerSize's hash, else 0 when
                // both are null.
                return ((19) * 23 + HangerType?.GetHashCode()) ??
                         ((19) * 23 + HangerSize?.GetHashCode() ?? 0);
            }
        }
    }
}
