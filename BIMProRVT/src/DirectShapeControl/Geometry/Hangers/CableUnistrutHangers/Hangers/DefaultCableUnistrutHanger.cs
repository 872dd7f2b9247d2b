/*
 * Exported through MEF as a CableUnistrutHanger, this default variant reports the DEFAULT
 * multi-tier type and a hanger body length of zero.
 */
using DirectShapeModel.Enums;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Hangers.CableUnistrutHangers.Hangers
{
    [Export(typeof(CableUnistrutHanger))]
    public class DefaultCableUnistrutHanger : CableUnistrutHanger
    {
        public override CableMultiTierHangerTypes Type
        {
            get
            {
                return CableMultiTierHangerTypes.DEFAULT;
            }
        }
        public override double GetHangerBodyLength()
        {
            return 0;
        }
    }
}
