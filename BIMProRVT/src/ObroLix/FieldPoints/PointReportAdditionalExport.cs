/*
 * An extra file format to export with a point report: DXF, DWG, IFC or none.
 */
using System.ComponentModel;

namespace ObroLix.FieldPoints
{
	public enum PointReportAdditionalExport
	{
		[Description("None")]
		None,
		[Description("DXF")]
		DXF,
		[Description("DWG")]
		DWG,
		[Description("IFC")]
		IFC
	}
}
