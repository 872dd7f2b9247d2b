using System.ComponentModel.Composition;
using DirectShapeModel.Anchors.AnchorModels;

namespace DirectShapeControl.Geometry.Anchors.AnchorBuilders {
	/// <summary>
	/// Anclaje PFM353381258
	/// </summary>
	[Export(typeof(IAnchorBuilder))]
	internal class AnchorPFM353381258Builder : BRATERIOAnchorBuilder<AnchorPFM353381258> {}
}
