/*
 * Looks up secondary anchor data for the type held in AnchorType through the shared
 * SecondaryAnchorsManager instance. AnchorType should be set before either call.
 */
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using DirectShapeModel.CableHangerSystems.WireAttachments.SecondaryAnchors;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;

namespace DirectShapeModel.SecondaryAnchors
{
    public class SecondaryAnchorService
    {
        public WireSecondaryAnchorTypes AnchorType { get; set; }

        public WireAttachmentDimensions GetAnchorDimension(double wireLength, PrimaryAnchorDimensionsBase primaryAnchorDimensions)
        {
            // A null primary anchor, or one that can hang the wire itself, needs no secondary
            // anchor, so null is returned.
            if (primaryAnchorDimensions?.CanSelfHangWire() ?? true) { return null; }

            return SecondaryAnchorsManager.GetInstance().GetAllowedDimension(AnchorType, wireLength, primaryAnchorDimensions.ConnectionSizes);
        }

        public SecondaryAnchor GetAnchor()
        {
            return SecondaryAnchorsManager.GetInstance().GetAnchorByAnchorType(AnchorType);
        }
    }
}
