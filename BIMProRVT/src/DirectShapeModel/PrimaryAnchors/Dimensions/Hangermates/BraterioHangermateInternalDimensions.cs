/*
 * This internal hangermate variant has a female connection whose insert allowance is the socket
 * height. Its wire touch point sits at the coupler height.
 */
using System.ComponentModel.Composition;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;

namespace DirectShapeModel.PrimaryAnchors.Dimensions.Hangermates
{
    /// <summary>
    /// Braterio Hangermate internal catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    public class BraterioHangermateInternalDimensions : BraterioHangermateDimensions
    {
        public override double AvaliableInsert { get { return SocketHeight.Value; } }

        /// <summary>
        /// The hex height is left out here, e.g. HexSize 0.75 gives a coupler height of 0.125, and
        /// with SocketHeight 0.5 the result is 0.625.
        /// </summary>
        public override double ZOffset { get { return HexCouplerHeight.Value + SocketHeight.Value; } }

        ///<inheritdoc />
        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // The secondary anchor length is ignored, so the touch point stays at the coupler
            // height.
            return HexCouplerHeight.Value;
        }

        ///<inheritdoc />
        public override BoltConnectorType ConnectorType { get { return BoltConnectorType.Female; } }
    }
}
