/*
 * Secondary anchor kinds for wire hangers, with string constants that mirror their descriptions.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum WireSecondaryAnchorTypes
	{
		[Description("<varies>")]
		VARIES = -3,
		[Description("None")]
		NONE = -1,
		[Description("Loop End")]
		LOOP_END = 0,
		[Description("Tie-Wire Assembly")]
		TIE_WIRE_ASSEMBLY = 1,
		[Description("Threaded Stud Assembly")]
		THREADED_STUD_ASSEMBLY = 2,
		/// <summary>
		/// Value 5 is explicit; no member takes 3 or 4.
		/// </summary>
		[Description("D-Clip Wire Component")]
		D_CLIP_WIRE_COMPONENT = 5
	}

	/// <summary>
	/// Holds the Description text of the four real anchor kinds, not of VARIES or NONE.
	/// </summary>
	public static class WireSecondaryAnchorTypes_String
	{
		public const string LOOP_END = "Loop End";
		public const string TIE_WIRE_ASSEMBLY = "Tie-Wire Assembly";
		public const string THREADED_STUD_ASSEMBLY = "Threaded Stud Assembly";
		public const string D_CLIP_WIRE_COMPONENT = "D-Clip Wire Component";
	}
}
