/*
 * Exports, for MEF composition, the default trapeze hanger, which keeps all base TrapezeHanger
 * behaviour and only reports its type.
 */
using DirectShapeControl.Geometry.Tiers;
using DirectShapeControl.Model.Enums;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Hangers.TrapezeHangers
{
    [Export(typeof(TrapezeHanger))]
    internal class DefaultHanger: TrapezeHanger
    {
        public override TrapezeHangerTypes Type => TrapezeHangerTypes.DEFAULT;
    }
}
