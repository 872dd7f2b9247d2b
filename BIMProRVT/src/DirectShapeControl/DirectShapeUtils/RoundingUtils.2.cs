/*
 * Rounds rod and strut lengths up to a configured step, working in fractional inches and returning
 * the result in fractional foot-inches. The rod and strut entry points return the length unchanged
 * when the configuration is null or its rounding flag is off.
 */
using DirectShapeManagement.Models;
using BradeLia.Maths.Units;
using System;

namespace DirectShapeControl.DirectShapeUtils
{
    public static class RoundingUtils
    {
        public static double GetRodRoundedLength(this RoundingConfiguration config, double length)
        {
            if (config is null || config.IsRodLengthRounding == false)
            {
                return length;
            }

            var rounding = config.RodRounding;
            return GetRoundedLength(length, rounding);
        }

        public static double GetStrutRoundedLength(this RoundingConfiguration config, double length)
        {
            if (config is null || config.IsStrutLengthRounding == false)
            {
                return length;
            }

            var rounding = config.StrutRounding;
            return GetRoundedLength(length, rounding);
        }

        /// <summary>
        /// Rounds up to the next multiple of rounding: origin 13 with rounding 4 gives quotient 3
        /// and remainder 1, so (3 + 1) * 4 = 16, while an exact multiple such as 12 stays 12. A NaN
        /// or non-positive remainder adds no extra step.
        /// </summary>
        public static double GetRoundedLength(double length, int rounding)
        {
            var origin = new Length(length).ConvertTo(LengthUnits.FractionalInches);

            var quotient = Math.Truncate(origin / rounding);
            var remainder = origin % rounding;
            var newLength = (quotient + Convert.ToInt32(remainder is double.NaN ? 0 : (remainder > 0) ? 1 : 0)) * rounding;
            var res = new Length(newLength, LengthUnits.FractionalInches).ConvertTo(LengthUnits.FractionalFootInches);
            return res;
        }

        /// <summary>
        /// Same algorithm for a fractional step: with rounding 0.5, origin 10.2 gives quotient 20
        /// and remainder 0.2, so the result is 21 * 0.5 = 10.5.
        /// </summary>
        public static double GetRoundedLength(double length, double rounding)
        {
            var origin = new Length(length).ConvertTo(LengthUnits.FractionalInches);

            var quotient = Math.Truncate(origin / rounding);
            var remainder = origin % rounding;
            var newLength = (quotient + Convert.ToInt32(remainder is double.NaN ? 0 : (remainder > 0) ? 1 : 0)) * rounding;
            var res = new Length(newLength, LengthUnits.FractionalInches).ConvertTo(LengthUnits.FractionalFootInches);
            return res;
        }
    }
}
