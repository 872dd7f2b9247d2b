using System.ComponentModel.Composition;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    /// <summary>
    /// Only the hardware key differs; geometry and offsets come from BraterioKnockerBuilder.
    /// </summary>
    [Export(typeof(BraterioBuilder))]
    internal class BraterioPanKnockerBuilder : BraterioKnockerBuilder<BraterioPanKnockerDimensions>
    {
        public override RodTopHardware RodTopHardware => RodTopHardware.PanKnocker;
    }
}
