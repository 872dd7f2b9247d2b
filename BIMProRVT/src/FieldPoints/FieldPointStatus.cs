using System.ComponentModel;

namespace FieldPoints
{
	/// <summary>
	/// Field point status. Values are fixed explicitly so stored numbers keep their meaning; keep
	/// them in step with the PointManager copy of this enum.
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
