using System.ComponentModel.Composition;
using DirectShapeModel.Anchors.AnchorModels;

namespace DirectShapeControl.Geometry.Anchors.AnchorBuilders {
	/// <summary>
	/// Anclaje PFM35214
	/// </summary>
	[Export(typeof(IAnchorBuilder))]
	internal class AnchorPFM3521438Builder : BRATERIOAnchorBuilder<AnchorPFM3521438> {}
}
