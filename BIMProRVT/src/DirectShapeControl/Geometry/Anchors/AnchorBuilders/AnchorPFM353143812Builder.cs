using System.ComponentModel.Composition;
using DirectShapeModel.Anchors.AnchorModels;

namespace DirectShapeControl.Geometry.Anchors.AnchorBuilders {
	/// <summary>
	/// Anclaje PFM353143812
	/// </summary>
	[Export(typeof(IAnchorBuilder))]
	internal class AnchorPFM353143812Builder : BRATERIOAnchorBuilder<AnchorPFM353143812> {}
}
