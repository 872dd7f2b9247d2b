/*
 * Formats a length as display text in a chosen unit. The value is wrapped in a Length,
 * re-expressed in the target unit, and its display text is passed through RemoveZeroes.
 */
using BradeLia.Maths.Units;

namespace DirectShapeManagement.Utils
{
	public static class LengthUtils
	{
		public static string ConvertToFractionalFootInches(double value) => 
			ConvertTo(value, LengthUnits.FractionalFootInches);
		public static string ConvertToFractionalInches(double value) => 
			ConvertTo(value, LengthUnits.FractionalInches);

		public static string ConvertTo(double value, LengthUnits lengthUnits)
		{
			Length length = new Length(value);
			double convert = length[lengthUnits];
			var converted = new Length(convert, lengthUnits);
			return converted.DisplayValue.RemoveZeroes();
		}
	}
}
