using System.ComponentModel.Composition;
using DirectShapeModel.Anchors.AnchorModels;

namespace DirectShapeControl.Geometry.Anchors.AnchorBuilders {
	/// <summary>
	/// Anclaje PFM36100
	/// </summary>
	[Export(typeof(IAnchorBuilder))]
	internal class AnchorPFM3610038Builder : BRATERIOAnchorBuilder<AnchorPFM3610038> {}
}
