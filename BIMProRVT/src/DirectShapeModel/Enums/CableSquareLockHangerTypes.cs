/*
 * Square-lock cable hanger types; DEFAULT is 0, PAD follows as 1, and VARIES is -3.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum CableSquareLockHangerTypes
	{
		[Description("<direct_varies>")]
		VARIES = -3,
		[Description("SquareLock")]
		DEFAULT = 0,
		[Description("SquareLock Pad")]
		PAD,
	}
}
