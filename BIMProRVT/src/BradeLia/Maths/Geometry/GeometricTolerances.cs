namespace BradeLia.Maths.Geometry
{
	/// <summary>
	/// Distance tolerances of the geometry, in decimal feet.
	/// </summary>
	public static class GeometricTolerances
	{
		/// <summary>
		/// 1/32" in decimal feet.
		/// </summary>
		public const double DecimalFeetTolerance_OneThirtysecondInch = 1.0 / 32 / 12;
	}
}
