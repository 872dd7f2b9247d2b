/*
 * Exposes the wood knocker anchor to MEF under the PrimaryAnchor contract, tying
 * RodTopHardware.WoodKnocker to its dimensions type and a fixed display name.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.ComponentModel.Composition;

namespace DirectShapeModel.PrimaryAnchors.Models
{
    [Export(typeof(PrimaryAnchor))]
    class BraterioWoodKnocker : PrimaryAnchor<BraterioWoodKnockerDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.WoodKnocker;

        public override string GetFullName()
        {
            return "Wood Knocker";
        }
    }
}
