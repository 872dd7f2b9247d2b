/*
 * Exports the knocker geometry for pan knocker hardware, with sizes taken from the pan knocker
 * catalog.
 */
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioPanKnockerBuilder : BraterioKnockerBuilder<BraterioPanKnockerDimensions>
    {
        #region Properties

        public override RodTopHardware RodTopHardware => RodTopHardware.PanKnocker;

        #endregion Properties
    }
}
