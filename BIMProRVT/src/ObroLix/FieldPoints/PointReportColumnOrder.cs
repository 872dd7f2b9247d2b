/*
 * Coordinate column order for point reports: YXZ, XYZ, or None.
 */
using System.ComponentModel;

namespace ObroLix.FieldPoints
{
	public enum PointReportColumnOrder
	{
		[Description("None")]
		None,
		[Description("YXZ")]
		YXZ,
		[Description("XYZ")]
		XYZ
	}
}
