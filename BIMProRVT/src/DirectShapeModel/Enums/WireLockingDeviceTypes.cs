/*
 * Wire locking device kinds, numbered 0 to 3, with display descriptions.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum WireLockingDeviceTypes
	{
		[Description("ToughLock")]
		TOUGHLOCK,
		[Description("StrutLock")]
		STRUTLOCK,
		[Description("SquareLock")]
		SQUARELOCK,
		[Description("SquareLock Pad")]
		SQUARELOCKPAD
	}

	/// <summary>
	/// String constants equal to each enum member's Description text, usable where a compile-time
	/// constant is needed.
	/// </summary>
	public static class WireLockingDeviceTypes_String
	{
		public const string TOUGHLOCK = "ToughLock";
		public const string STRUTLOCK = "StrutLock";
		public const string SQUARELOCK = "SquareLock";
		public const string SQUARELOCKPAD = "SquareLock Pad";
	}
}
