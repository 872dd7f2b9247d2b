/*
 * Selection scope: the whole model, specific elements or the view, with None at 0.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS
{
	internal enum SelectionType
	{
		[Description("None")]
		None,
		[Description("Model")]
		Model,
		[Description("Specific Elements")]
		SpecificElements,
		[Description("View")]
		View
	}
}
