/*
 * Provides tolerance-aware number comparisons, angle conversion and normalisation, and clamping,
 * all as extension methods. Each float overload widens its arguments to double and delegates, but
 * with a looser default tolerance of 0.001 instead of 1e-06. NormalizeAngle builds on the
 * tolerance helpers and Clamp to map angles into the 0 to 2π range.
 */
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Maths
{
    static class ScalarMath
    {
        #region Int Extensions
        /// <summary>
        /// Works for negatives too: -3 % 2 is -1, so -3 is odd, while -4 % 2 is 0.
        /// </summary>
        internal static bool IsEven(this int value)
        {
            return value % 2 == 0;
        }

        /// <summary>
        /// The angle of <paramref name="degrees"/> degrees, in radians: 180 gives π.
        /// </summary>
        internal static double Radians(this int degrees)
        {
            return ((double)degrees).ToRadians();
        }
        #endregion

        #region Double Extensions
        internal static bool IsAlmostEqualTo(this float value, float other, double tolerance = 0.001)
        {
            return IsAlmostEqualTo((double)value, (double)other, tolerance);
        }
        /// <summary>
        /// Differences up to and including the tolerance count as equal; for example, 1.0 and
        /// 1.0000005 are equal under the default 1e-06.
        /// </summary>
        internal static bool IsAlmostEqualTo(this double value, double other, double tolerance = 1e-06)
        {
            return Math.Abs(value - other) <= tolerance;
        }
        internal static bool IsLessThan(this float value, float other, double tolerance = 0.001)
        {
            return IsLessThan((double)value, (double)other, tolerance);
        }
        /// <summary>
        /// Strict comparisons need a gap larger than the tolerance, so by default 1.0 is not less
        /// than 1.0000005.
        /// </summary>
        internal static bool IsLessThan(this double value, double other, double tolerance = 1e-06)
        {
            return other - value > tolerance;
        }
        internal static bool IsGreaterThan(this float value, float other, double tolerance = 0.001)
        {
            return IsGreaterThan((double)value, (double)other, tolerance);
        }
        internal static bool IsGreaterThan(this double value, double other, double tolerance = 1e-06)
        {
            return value - other > tolerance;
        }
        internal static bool IsLessThanEqualTo(this float value, float other, double tolerance = 0.001)
        {
            return IsLessThanEqualTo((double)value, (double)other, tolerance);
        }
        internal static bool IsLessThanEqualTo(this double value, double other, double tolerance = 1e-06)
        {
            // True while value exceeds other by no more than the tolerance, which makes this the
            // opposite of IsGreaterThan.
            return other - value + tolerance >= 0;
        }
        internal static bool IsGreaterThanEqualTo(this float value, float other, double tolerance = 0.001)
        {
            return IsGreaterThanEqualTo((double)value, (double)other, tolerance);
        }
        internal static bool IsGreaterThanEqualTo(this double value, double other, double tolerance = 1e-06)
        {
            return value - other + tolerance >= 0;
        }

        internal static bool IsBetween_Inclusive(this float value, float min, float max, double tolerance = 0.001)
        {
            return IsBetween_Inclusive((double)value, (double)min, (double)max, (double)tolerance);
        }

        internal static bool IsBetween_Inclusive(this double value, double min, double max, double tolerance = 1e-06)
        {
            // The tolerance widens both bounds, so 1.0000005 lies within [0, 1]; the exclusive
            // form below narrows them, so 0.0000005 is not within (0, 1).
            return value - min + tolerance >= 0 && max - value + tolerance >= 0;
        }

        internal static bool IsBetween_Exclusive(this float value, float min, float max, double tolerance = 0.001)
        {
            return IsBetween_Exclusive((double)value, (double)min, (double)max, (double)tolerance);
        }

        internal static bool IsBetween_Exclusive(this double value, double min, double max, double tolerance = 1e-06)
        {
            return value - min > tolerance && max - value > tolerance;
        }

        /// <summary>
        /// A value is valid when it is neither NaN nor infinite, as for vectors.
        /// </summary>
        internal static bool IsValid(this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        internal static bool ContainsWithTolerance(this IEnumerable<double> collection, double number, double tolerance = 1e-06)
        {
            try
            {
                // Uses a strict < test, unlike IsAlmostEqualTo, so a value exactly one tolerance
                // away does not match; a null collection makes Any throw, which is logged and
                // gives false.
                return collection.Any(x => Math.Abs(x - number) < tolerance);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                return false;
            }
        }
        #endregion

        #region Angle Conversions

        //source: https://stackoverflow.com/questions/7027563/how-to-convert-radians-to-degrees-in-c-net
        public static double ToRadians(this double radians)
        {
            return Math.PI / 180 * radians;
        }
        public static double ToDegrees(this double radians)
        {
            return radians * 180 / Math.PI;
        }

        public static double NormalizeAngle(this double angle)
        {
            // Both 2π and -2π, within 1e-06, map to 0, so a full turn never comes back as 2π.
            if (Math.Abs(angle).IsAlmostEqualTo(2 * Math.PI))
            {
                return 0;
            }
            if (angle.IsBetween_Inclusive(0,2*Math.PI))
            {
                // The clamp only changes values the tolerance let in from just outside the range;
                // for example, -0.0000005 becomes 0.
                return angle.Clamp(0, 2 * Math.PI);
            }
            if (angle > 2 * Math.PI)
            {
                // For example, 7 gives about 0.7168.
                return angle % (2 * Math.PI);
            }
            if (angle < 0)
            {
                // In C#, % keeps the sign of the angle, so -7 % 2π is about -0.7168, and adding 2π
                // gives about 5.5664; angles from -π to 0 are simply shifted up, so -1 gives about
                // 5.2832.
                if (Math.Abs(angle) > Math.PI)
                {
                    var modAngle = angle % (2 * Math.PI);
                    return 2 * Math.PI + modAngle;
                }
                return 2 * Math.PI + angle;
            }
            // Only NaN reaches this line, because it fails every comparison above; it is returned
            // unchanged.
            return angle;
        }
        #endregion

        #region Clamping
        //Returns the input clamped at min and max
        public static T Clamp<T>(this T x, T min, T max) where T : IComparable<T>
        {
            // When min exceeds max, inputs below min return min and every other input returns max.
            if (x.CompareTo(min) < 0) { return min; }
            if (x.CompareTo(max) > 0) { return max; }
            return x;
        }
        #endregion
    }
}
