using System.ComponentModel;

namespace FieldPoints.PointManager
{
	/// <summary>
	/// Same names and values as the FieldPoints status enum; change both together so conversions
	/// between them stay correct.
	/// </summary>
	public enum FieldPointStatus
	{
		/// <summary>
		/// None was provided.
		/// </summary>
		[Description("None")]
		None = 0,
		
		/// <summary>
		/// Stake Out.
		/// </summary>
		[Description("Stake Out")]
		StakeOut = 1,
		
		/// <summary>
		/// Staked.
		/// </summary>
		[Description("Staked")]
		Staked = 2,
		
		/// <summary>
		/// Verify.
		/// </summary>
		[Description("Verify")]
		Verify = 3,
		
		/// <summary>
		/// Verified.
		/// </summary>
		[Description("Verified")]
		Verified = 4,
		
		/// <summary>
		/// As Built.
		/// </summary>
		[Description("As Built")]
		AsBuilt = 5,
		
		/// <summary>
		/// Existing.
		/// </summary>
		[Description("Existing")]
		Existing = 6,
		
		/// <summary>
		/// Control Point.
		/// </summary>
		[Description("Control Point")]
		ControlPoint = 7,
		
		/// <summary>
		/// Monument.
		/// </summary>
		[Description("Monument")]
		Monument = 8,
		
		/// <summary>
		/// Target.
		/// </summary>
		[Description("Target")]
		Target = 9,
		
		/// <summary>
		/// Field Installed.
		/// </summary>
		[Description("Field Installed")]
		FieldInstalled = 10
	}
}
