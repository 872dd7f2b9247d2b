/*
 * Exposes the mini undercut anchor to MEF under the PrimaryAnchor contract, tying
 * RodTopHardware.MiniUndercut to its catalog dimensions type and a fixed display name.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.ComponentModel.Composition;

namespace DirectShapeModel.PrimaryAnchors.Models
{
    [Export(typeof(PrimaryAnchor))]
    class BraterioMiniUndercut : PrimaryAnchor<BraterioMiniUndercutDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.MiniUndercut;

        public override string GetFullName()
        {
            return "Mini-UnderCut+";
        }
    }
}
