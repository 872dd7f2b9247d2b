/*
 * Cable clevis hanger types: a VARIES entry at -3 and DEFAULT at 0.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums.CableHangers
{
	public enum CableClevisHangerTypes
	{
		[Description("<direct_varies>")]
		VARIES = -3,
		[Description("Cable Clevis")]
		DEFAULT = 0,
	}
}
