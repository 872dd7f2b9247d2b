using System.ComponentModel;

namespace FieldPoints
{
	/// <summary>
	/// Field point type. Explicit values keep stored numbers stable; keep them in step with the
	/// PointManager copy of this enum.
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
