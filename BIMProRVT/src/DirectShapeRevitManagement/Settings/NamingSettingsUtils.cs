namespace DirectShapeRevitManagement.Settings
{
    using BradeLia.Maths.Units;

    /// <summary>
    /// Provides utility functions for naming settings.
    /// </summary>
    public static class NamingSettingsUtils
    {
        /// <summary>
        /// Formats a Fractional Feet Inches to Fractional Inches for display.
        /// </summary>
        /// <param name="fractionalFootInches">The Fractional Foot Inches</param>
        /// <returns></returns>
        public static string FormatToFractionalInches(this double fractionalFootInches)
        {
            // The measurement is first converted to fractional inches, and only afterwards are
            // spaces turned into underscores, so a value such as a whole number followed by a
            // fraction stays a single token inside a name.
            var displayValue = ConvertFractionalFootInchesToFractionalInches(fractionalFootInches);
            // The return value of this call is not assigned, so the string that is returned comes
            // straight from the conversion.
            displayValue.RemoveZeroes();
            return displayValue.Replace(" ", "_");
        }

        /// <summary>
        /// Provides string representation of measurement, converts Fractional Foot Inches to Fractional Inches.
        /// </summary>
        /// <param name="fractionalFootInches"></param>
        /// <returns></returns>
        public static string ConvertFractionalFootInchesToFractionalInches(double fractionalFootInches)
        {
            // The input is read as fractional foot-inches and converted to fractional inches. The
            // display text then comes from a new Length built in inches, so the output is always
            // in inches and never in feet.
            Length deficiency = new Length(fractionalFootInches, LengthUnits.FractionalFootInches);
            var custom3FractionPrecisionLength = deficiency.ConvertTo(LengthUnits.FractionalInches);
            return new Length(custom3FractionPrecisionLength, LengthUnits.FractionalInches).DisplayValue;
        }
    }
}
