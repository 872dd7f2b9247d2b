/*
 * Canadian provinces, territories and several large islands, keyed by two-letter codes, with full
 * names as descriptions.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.Geolocation
{
	/// <summary>
	/// Values are implicit in declaration order, so AB is 0 and YT is 16; inserting a member shifts
	/// every later value.
	/// </summary>
	internal enum CanTerritory
	{
		[Description("Alberta")]
		AB,
		[Description("Baffin Island")]
		BF,
		[Description("Banks Island")]
		BK,
		[Description("British Columbia")]
		BC,
		[Description("Ellesmere Island")]
		EI,
		[Description("Maintoba")]
		MB,
		[Description("New Brunswick")]
		NB,
		[Description("Newfoundland & Labrador")]
		NL,
		[Description("Northwest Territories")]
		NT,
		[Description("Nova Scotia")]
		NS,
		[Description("Nunavut")]
		NU,
		[Description("Ontario")]
		ON,
		[Description("Prince Edward Island")]
		PE,
		[Description("Quebec")]
		QC,
		[Description("Seskatchewan")]
		SK,
		[Description("Victoria Island")]
		VI,
		[Description("Yukon")]
		YT
	}
}
