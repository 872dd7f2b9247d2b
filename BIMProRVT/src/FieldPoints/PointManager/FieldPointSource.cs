using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace FieldPoints.PointManager
{
	/// <summary>
	/// Categories list display order.
	/// </summary>
	public enum FieldPointSource
	{
		/// <summary>
		/// None.
		/// </summary>
		[Description("None")]
		None = -1,

		/// <summary>
		/// Selection.
		/// </summary>
		[Description("Selection")]
		Selection,

		/// <summary>
		/// Active view.
		/// </summary>
		[Description("Active View")]
		ActiveView,

		/// <summary>
		/// Entire Model.
		/// </summary>
		[Description("Entire Model")]
		Model
	}
}
