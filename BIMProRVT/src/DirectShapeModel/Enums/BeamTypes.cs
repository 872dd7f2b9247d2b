/*
 * Beam profile kinds with display descriptions; None is 0, and the rest follow implicitly from 1
 * to 5.
 */
using System.ComponentModel;

namespace DirectShapeModel.Enums
{
	public enum BeamTypes
	{
		[Description("None")]
		None = 0,
		[Description("I Beam Type")]
		IType,
		[Description("C Beam Type")]
		CType,
		[Description("L Beam Type")]
		LType,
		[Description("T Beam Type")]
		TType,
		[Description("KSeries Beam Type")]
		KSeriesType,
	}
}
