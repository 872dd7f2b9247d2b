/*
 * Formats a raw value in a chosen length unit: the Length indexer converts it, a new Length in
 * that unit supplies the display text, and RemoveZeroes is applied. The two shorthands fix the
 * unit to fractional feet-inches or fractional inches.
 */
using BradeLia.Maths.Units;

namespace DirectShapeManagement.Utils
{
    public static class LengthUtils
    {
        public static string ConvertToFractionalFootInches(double value)
        {
            return ConvertTo(value, LengthUnits.FractionalFootInches);
        }

        public static string ConvertToFractionalInches(double value)
        {
            return ConvertTo(value, LengthUnits.FractionalInches);
        }

        public static string ConvertTo(double value, LengthUnits lengthUnits)
        {
            return new Length(new Length(value)[lengthUnits], lengthUnits).DisplayValue.RemoveZeroes();
        }
    }
}
