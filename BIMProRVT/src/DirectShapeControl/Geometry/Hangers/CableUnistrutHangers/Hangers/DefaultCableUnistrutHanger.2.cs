/*
 * Exports, through MEF under the abstract unistrut hanger type, a default variant that reports the
 * DEFAULT type and a hanger body length of zero.
 */
using DirectShapeControl.Geometry.Domain.Factories;
using DirectShapeModel;
using DirectShapeModel.Enums;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Hangers.CableUnistrutHangers.Hangers
{
    [Export(typeof(CableUnistrutHanger))]

    public class DefaultCableUnistrutHanger : CableUnistrutHanger
    {
        public override CableMultiTierHangerTypes Type => CableMultiTierHangerTypes.DEFAULT;

        public override double GetHangerBodyLength()
        {
            return 0;
        }
    }
}
