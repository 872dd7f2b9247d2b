/*
 * Field point conversion formats, with None at 0 and two named formats.
 */
using System.ComponentModel;

namespace ObroLix.FieldPoints
{
	public enum ConversionType
	{
		[Description("None")]
		None,
		[Description("BIMPro")]
		BIMPro,
		[Description("APL")]
		APL
	}
}
