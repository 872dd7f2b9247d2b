/*
 * How end preps are read: not at all (0), from the existing value, calculated from content, or
 * custom.
 */
using System.ComponentModel;

namespace ObroLix.Annotation
{
	public enum EndPrepsReadingOptions
	{
		[Description("<None>")]
		None = 0,
		[Description("Use Existing Value")]
		UseExistingEndPreps,
		[Description("Calculate From Content")]
		CalculateEndPrepsFromContent,
		[Description("Custom")]
		UseCustomEndPrep
	}
}
