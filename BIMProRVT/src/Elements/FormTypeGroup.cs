/*
 * Groups of fitting form types with display descriptions. Every value is written out from 0 to 24,
 * so stored numbers keep their meaning if members are reordered.
 */
using System.ComponentModel;

namespace Elements
{
	public enum FormTypeGroup
	{
		/// <summary>
		/// None is 0, which is also the value of default(FormTypeGroup).
		/// </summary>
		[Description("None")]
		None = 0,
		[Description("Accessory")]
		Accessory = 1,
		[Description("Angled Tap")]
		AngledTap = 2,
		[Description("Bend")]
		Bend = 3,
		[Description("Cap")]
		Cap = 4,
		[Description("Coupling")]
		Coupling = 5,
		[Description("Cross")]
		Cross = 6,
		[Description("Elbow")]
		Elbow = 7,
		[Description("Equipment")]
		Equipment =8 ,
		[Description("Flange")]
		Flange = 9,
		[Description("Hanger")]
		Hanger = 10,
		[Description("Joint")]
		Joint = 11,
		[Description("Multi Direction")]
		MultiDirection = 12,
		[Description("Ignorable")]
		Ignorable = 13,
		[Description("Offset")]
		Offset = 14,
		/// <summary>
		/// OLetOrTap (15) is distinct from both OLet (16) and Tap (22).
		/// </summary>
		[Description("OLetOrTap")]
		OLetOrTap = 15,
		[Description("O Let")]
		OLet = 16,
		[Description("Point")]
		Point = 17,
		[Description("Reducer Concentric")]
		ReducerConcentric = 18,
		[Description("Reducer Eccentric")]
		ReducerEccentric = 19,
		[Description("Straight")]
		Straight = 20,
		[Description("Support")]
		Support = 21,
		[Description("Tap")]
		Tap = 22,
		[Description("Tee Or Wye")]
		TeeOrWye = 23,
		[Description("Weld")]
		Weld = 24,
	}
}
