using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace FieldPoints
{
	/// <summary>
	/// Point report additional export options.
	/// </summary>
	public enum PointReportAdditionalExport
	{
		/// <summary>
		/// None.
		/// </summary>
		[Description("None")]
		None = 0,
		
		/// <summary>
		/// DXF.
		/// </summary>
		[Description("DXF")]
		DXF = 1,
		
		/// <summary>
		/// DWG.
		/// </summary>
		[Description("DWG")]
		DWG = 2,
		
		/// <summary>
		/// IFC.
		/// </summary>
		[Description("IFC")]
		IFC = 3
	}
}
