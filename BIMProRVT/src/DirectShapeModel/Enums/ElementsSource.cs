/*
 * Where to take elements from: the selection (0), the active view (1), the entire model (2), or
 * None (-1).
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum ElementsSource
	{
		[Description("None")]
		None = -1,
		[Description("Selection")]
		Selection = 0,
		[Description("Active View")]
		ActiveView = 1,
		[Description("Entire Model")]
		Model = 2
	}
}
