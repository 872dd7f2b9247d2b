using System.ComponentModel.Composition;
using DirectShapeModel.Anchors.AnchorModels;

namespace DirectShapeControl.Geometry.Anchors.AnchorBuilders {
	/// <summary>
	/// Anclaje PFM35238
	/// </summary>
	[Export(typeof(IAnchorBuilder))]
	internal class AnchorPFM3523812Builder : BRATERIOAnchorBuilder<AnchorPFM3523812> {}
}
