/*
 * Default cable clevis hanger exported to the composition container; its zero body length leaves
 * the trapeze wire totals to the locking-device distance and the join loop.
 */
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.Geometry.Hangers.CableHangers.CableClevisHangers.Hangers
{
    [Export(typeof(CableClevisHanger))]
    public class DefaultCableClevisHanger : CableClevisHanger
    {
        public override ClevisHangerTypes Type => ClevisHangerTypes.DEFAULT;

        public override double GetHangerBodyLength()
        {
            return 0;
        }
    }
}
