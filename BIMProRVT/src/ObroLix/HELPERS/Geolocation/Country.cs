/*
 * Supported countries, None, United States or Canada, with display names.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.Geolocation
{
	internal enum Country
	{
		[Description("None")]
		None,
		[Description("United States")]
		UnitedStates,
		[Description("Canada")]
		Canada
	}
}
