/*
 * Rounds rod and strut lengths up to a multiple of a step given in inches and returns the result
 * converted to FractionalFootInches. Rounding is applied only when the RoundingConfiguration
 * enables it for that part; a null configuration or a disabled flag returns the length unchanged.
 */
using System;
using DirectShapeManagement.Models;
using BradeLia.Maths.Units;

namespace DirectShapeControl.DirectShapeUtils
{
    public static class RoundingUtils
    {
        public static double GetRodRoundedLength(this RoundingConfiguration config, double length)
        {
            if (config == null || !config.IsRodLengthRounding)
            {
                return length;
            }

            var mode = config.RodRounding;

            return GetRoundedLength(length, mode);
        }

        public static double GetStrutRoundedLength(this RoundingConfiguration config, double length)
        {
            if (config == null || !config.IsStrutLengthRounding)
            {
                return length;
            }

            var mode = config.StrutRounding;

            return GetRoundedLength(length, mode);
        }

        public static double GetRoundedLength(double length, int rounding)
        {
            double valueInInches = new Length(length).ConvertTo(LengthUnits.FractionalInches);

            // Rounds up by truncating the quotient and adding one step when a remainder is left.
            // For example, 13.2 inches with step 2 gives whole 6 and remainder 1.2, so (6 + 1) × 2
            // = 14; exactly 14 stays 14. Negative values truncate toward zero, so -13.2 gives -12.
            double whole = Math.Truncate(valueInInches / rounding);
            double remainder = valueInInches % rounding;

            var roundedLengthInInches = new Length((whole + Convert.ToInt32(remainder > 0)) * rounding, LengthUnits.FractionalInches);

            return roundedLengthInInches.ConvertTo(LengthUnits.FractionalFootInches);
        }

        public static double GetRoundedLength(double length, double rounding)
        {
            double valueInInches = new Length(length).ConvertTo(LengthUnits.FractionalInches);

            double whole = Math.Truncate(valueInInches / rounding);
            double remainder = valueInInches % rounding;

            var roundedLengthInInches = new Length((whole + Convert.ToInt32(remainder > 0)) * rounding, LengthUnits.FractionalInches);

            return roundedLengthInInches.ConvertTo(LengthUnits.FractionalFootInches);
        }
    }
}
