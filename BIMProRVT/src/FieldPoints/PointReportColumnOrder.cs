using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace FieldPoints
{
	/// <summary>
	/// Point report column order.
	/// </summary>
	public enum PointReportColumnOrder
	{
		/// <summary>
		/// None.
		/// </summary>
		[Description("None")]
		None = 0,
		
		/// <summary>
		/// YXZ.
		/// </summary>
		[Description("YXZ")]
		YXZ = 1,
		
		/// <summary>
		/// XYZ.
		/// </summary>
		[Description("XYZ")]
		XYZ = 2
	}
}
