/*
 * Picks secondary-anchor dimensions and the anchor itself for the configured AnchorType through
 * SecondaryAnchorsManager.
 */
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors;
using DirectShapeModel.Enums;

namespace DirectShapeModel.SecondaryAnchors
{
    public class SecondaryAnchorService
    {
        public WireSecondaryAnchorTypes AnchorType { get; set; }

        public WireAttachmentDimensions GetAnchorDimension(double wireLength, PrimaryAnchorDimensionsBase primaryAnchorDimensions)
        {
            // No secondary anchor is needed when the primary dimensions are null or can self-hang
            // the wire, and both cases return null. The manager is queried only otherwise, so
            // ConnectionSizes is never read from null.
            return primaryAnchorDimensions?
                .CanSelfHangWire() ?? true
                        ? null
                        : SecondaryAnchorsManager
                            .GetInstance()
                            .GetAllowedDimension(AnchorType, wireLength, primaryAnchorDimensions.ConnectionSizes);
        }

        public SecondaryAnchor GetAnchor() => SecondaryAnchorsManager.GetInstance().GetAnchorByAnchorType(AnchorType);
    }
}
