/*
 * Beam attachment side modes, displayed as None or as the digits 1 to 3.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum BeamAttachmentSideModes
	{
		[Description("None")]
		None = 0,
		[Description("1")]
		AllSides = 1,
		[Description("2")]
		CenterSide = 2,
		[Description("3")]
		LeftRight = 3
	}
}
