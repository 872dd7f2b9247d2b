/*
 * Side or top clamp attachment position: None, Near, Far or Center, numbered 0 to 3.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum SideTopClampAttachment
	{
		[Description("None")]
		None,
		[Description("Near")]
		Near,
		[Description("Far")]
		Far,
		[Description("Center")]
		Center
	}
}
