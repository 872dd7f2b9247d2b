/*
 * This external hangermate variant has a male connection and no insert allowance. Its height
 * stacks the coupler, hex and socket heights.
 */
using System.ComponentModel.Composition;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;

namespace DirectShapeModel.PrimaryAnchors.Dimensions.Hangermates
{
    /// <summary>
    /// Braterio Hangermate external catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    public class BraterioHangermateExternalDimensions : BraterioHangermateDimensions
    {
        public override double AvaliableInsert { get { return 0.0; } }

        /// <summary>
        /// For example, HexSize 0.75 gives HexHeight 0.375 and HexCouplerHeight 0.125, so with
        /// SocketHeight 0.5 the result is 1.0.
        /// </summary>
        public override double ZOffset { get { return HexCouplerHeight.Value + HexHeight.Value + SocketHeight.Value; } }

        public override BoltConnectorType ConnectorType { get { return BoltConnectorType.Male; } }
    }
}
