/*
 * Annotation placement strategies: avoid overlaps or place relative to the element, with None at
 * 0.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.Annotations
{
	public enum AnnotationPlacementType
	{
		[Description("None")]
		None,
		[Description("Avoid Overlaps")]
		AvoidOverlaps,
		[Description("Relative To Element")]
		RelativeToElement

	}
}
