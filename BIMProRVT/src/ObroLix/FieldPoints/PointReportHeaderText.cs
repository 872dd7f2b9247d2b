/*
 * Header labels for point report columns, in XYZ or ENH style, or None.
 */
using System.ComponentModel;

namespace ObroLix.FieldPoints
{
	public enum PointReportHeaderText
	{
		[Description("None")]
		None,
		[Description("XYZ")]
		XYZ,
		[Description("ENH")]
		ENH,
	}
}
