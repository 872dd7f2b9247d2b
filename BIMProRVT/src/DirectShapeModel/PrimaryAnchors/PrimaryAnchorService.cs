/*
 * Looks up a primary anchor for a wire length under a SKU description that defaults to Bang-It+
 * 1/4".
 */
using DirectShapeModel.PrimaryAnchors.Models;

namespace DirectShapeModel.PrimaryAnchors
{
    internal class PrimaryAnchorService
    {
        public string SKU { get; set; } = "Bang-It+ 1/4\"";

        public PrimaryAnchor GetAnchor(double wireLength) => PrimaryAnchorManager.GetInstance().GetAnchorByDescription(SKU, wireLength);
    }
}
