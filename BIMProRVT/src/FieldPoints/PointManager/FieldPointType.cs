using System.ComponentModel;

namespace FieldPoints.PointManager
{
	/// <summary>
	/// Same names and values as the FieldPoints type enum; change both together so conversions
	/// between them stay correct.
	/// </summary>
	public enum FieldPointType
	{
		/// <summary>
		/// None was provided.
		/// </summary>
		[Description("None")]
		None = 0,
		
		/// <summary>
		/// Control.
		/// </summary>
		[Description("Control")]
		Control = 1,
		
		/// <summary>
		/// Hanger.
		/// </summary>
		[Description("Hanger")]
		Hanger = 2,
		
		/// <summary>
		/// Layout.
		/// </summary>
		[Description("Layout")]
		Layout = 3,
		
		/// <summary>
		/// Penetration.
		/// </summary>
		[Description("Penetration")]
		Penetration = 4,
		
		/// <summary>
		/// Slab.
		/// </summary>
		[Description("Slab")]
		Slab = 5,
		
		/// <summary>
		/// Sleeve.
		/// </summary>
		[Description("Sleeve")]
		Sleeve = 6,
		
		/// <summary>
		/// Survey.
		/// </summary>
		[Description("Survey")]
		Survey = 7
	}
}
