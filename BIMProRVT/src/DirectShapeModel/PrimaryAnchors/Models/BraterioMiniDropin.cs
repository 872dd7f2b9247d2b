/*
 * Exposes the mini dropin anchor to MEF under the PrimaryAnchor contract, tying
 * RodTopHardware.MiniDropin to its catalog dimensions type and a fixed display name.
 */
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using System.ComponentModel.Composition;

namespace DirectShapeModel.PrimaryAnchors.Models
{
    [Export(typeof(PrimaryAnchor))]
    class BraterioMiniDropin : PrimaryAnchor<BraterioMiniDropinDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.MiniDropin;

        public override string GetFullName()
        {
            return "Mini Dropin";
        }
    }
}
