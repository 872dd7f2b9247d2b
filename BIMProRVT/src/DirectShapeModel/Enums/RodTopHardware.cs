#region supress warnings
// Warning CS1591 Missing XML comment for publicly visible type or member
#pragma warning disable CS1591
#endregion

using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	/// <summary>
	/// Rod top hardware kinds; the Description text is the display name, and VARIES at -3 sits
	/// alongside None at -1.
	/// </summary>
	public enum RodTopHardware
	{
		[Description("<varies>")]
		VARIES = -3,
		[Description("None")]
		None = -1,
		/// <summary>
		/// Anchor is 0, and each later member takes the next integer, so Clamp is 1, Weld is 2, and
		/// StickE ends at 17.
		/// </summary>
		[Description("Anchor")]
		Anchor = 0,
		[Description("Beam Clamp")]
		Clamp,
		[Description("Weld Beam Attachment")]
		Weld,
		[Description("Wire Attachment")]
		WireAttachment,
		[Description("Bolt")]
		Bolt,
		[Description("Coupling")]
		Coupling,
		[Description("Strut Nut")]
		StrutNut,
		/// <summary>
		/// Heavy is a separate kind from Clamp, displayed as a heavy beam clamp.
		/// </summary>
		[Description("Heavy Beam Clamp")]
		Heavy,
		[Description("BRATERIO Mini Dropin")]
		MiniDropin,
		[Description("BRATERIO Hangermate+ Externally Threaded")]
		HangermateExternal,
		[Description("BRATERIO Hangermate+ Internally Threaded")]
		HangermateInternal,
		[Description("BRATERIO Pan-Knocker+")]
		PanKnocker,
		[Description("BRATERIO Wood-Knocker+")]
		WoodKnocker,
		[Description("BRATERIO Deck-Insert+")]
		DeckInsert,
		[Description("BRATERIO Mini-UnderCut+")]
		MiniUndercut,
		[Description("BRATERIO PowerStud+")]
		PowerStud,
		[Description("BRATERIO Powder Pin 90° Clip")]
		PowderPin,
		[Description("BRATERIO STICK-E 90° Clip")]
		StickE
	}
}
