/*
 * Whether data mapping applies to element instances or to assembly instances, with None as 0.
 */
using System.ComponentModel;

namespace ObroLix.DrawingAndProductivity
{
	public enum DataMapperTypeOptions
	{
		[Description("None")]
		None,
		[Description("Element Instance")]
		ElementInstance,
		[Description("Assembly Instance")]
		AssemblyInstance
	}
}
