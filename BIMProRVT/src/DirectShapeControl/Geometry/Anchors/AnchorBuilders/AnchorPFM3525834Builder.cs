using System.ComponentModel.Composition;
using DirectShapeModel.Anchors.AnchorModels;

namespace DirectShapeControl.Geometry.Anchors.AnchorBuilders {
	/// <summary>
	/// Anclaje PFM35258
	/// </summary>
	[Export(typeof(IAnchorBuilder))]
	internal class AnchorPFM3525834Builder : BRATERIOAnchorBuilder<AnchorPFM3525834> {}
}
