/*
 * How mapped values combine: concatenation, sum or product; None has no description.
 */
using System.ComponentModel;

namespace ObroLix.DrawingAndProductivity
{
	public enum DataMapperOperator
	{
		None,
		[Description("Concat")]
		Concat,
		[Description("Sum")]
		Sum,
		[Description("Multiply")]
		Multiply
	}
}
