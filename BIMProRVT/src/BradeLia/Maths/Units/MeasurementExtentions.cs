/*
 * Extension methods shared by Length, Weight, Angle and any Measurement<TUnits>. A value is
 * created in a source unit, with an optional separate display unit. Arithmetic and comparison read
 * every operand through the indexer using the left operand's InternalUnits key, and results keep
 * the left operand's Units. An invalid operand makes an arithmetic result NaN, and a null operand
 * makes an ordered comparison false. The generic methods need T and TUnits named at the call,
 * because TUnits cannot be inferred from T alone, as IsNotEqualTo shows.
 */
using System;
using System.Numerics;
using System.Text.RegularExpressions;

using BradeLia.Maths;
using BradeLia.Maths.Units;


namespace BradeLia.Maths.Units
{
	internal static class MeasurementExtentions
	{ 
		#region --- Length ---

		/// <summary>
		/// AsLength(24, DecimalInches) uses DecimalInches both to build the value and for Units.
		/// Passing FractionalFootInches as the third argument changes only Units; the value is
		/// still built in DecimalInches.
		/// </summary>
		internal static Length AsLength(this double value, LengthUnits sourceUnits, LengthUnits displayUnits = LengthUnits.None)
		{
			LengthUnits units = (displayUnits == LengthUnits.None) ? sourceUnits : displayUnits;

			return new Length(value, sourceUnits) { Units = units };
		}
		#endregion

		#region --- Weight ---

		internal static Weight AsWeight(this double value, BRADELIA_WeightUnits sourceUnits, BRADELIA_WeightUnits displayUnits = BRADELIA_WeightUnits.None)
		{
			BRADELIA_WeightUnits units = (displayUnits == BRADELIA_WeightUnits.None) ? sourceUnits : displayUnits;

			return new Weight(value, sourceUnits) { Units = units };
		}
		#endregion

		#region --- Angle ---

		internal static Angle AsAngle(this double value, AngleUnits sourceUnits, AngleUnits displayUnits = AngleUnits.None)
		{
			AngleUnits units = (displayUnits == AngleUnits.None) ? sourceUnits : displayUnits;

			return new Angle(value, sourceUnits) { Units = units };
		}
		#endregion

		#region -- Arithmetic ---

		/// <summary>
		/// The sum is written under the left operand's internal units, and other is read with that
		/// same key through its indexer, so operands in different units line up. If either operand
		/// is invalid, the result is NaN.
		/// </summary>
		internal static T Add<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			T result = new T();

			result.Units = measurement.Units;

			result[measurement.InternalUnits] = (measurement == null || other == null || !measurement.IsValid || !other.IsValid) ? double.NaN : measurement[measurement.InternalUnits] + other[measurement.InternalUnits];

			return result;
		}

		internal static T Subtract<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			T result = new T();

			result.Units = measurement.Units;

			result[measurement.InternalUnits] = (measurement == null || other == null || !measurement.IsValid  || !other.IsValid) ? double.NaN : measurement[measurement.InternalUnits] - other[measurement.InternalUnits];

			return result;
		}

		internal static T Negate<T, TUnits>(this T measurement) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			T result = new T();

			result.Units = measurement.Units;

			result[measurement.InternalUnits] = (measurement == null || !measurement.IsValid) ? double.NaN : -measurement[measurement.InternalUnits];

			return result;
		}

		/// <summary>
		/// Scales the internal value by a plain number and keeps Units, so a measurement of 3 times
		/// 2 reads as 6 in the same units.
		/// </summary>
		internal static T Multiply<T, TUnits>(this T measurement, double other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			T result = new T();

			result.Units = measurement.Units;

			result[measurement.InternalUnits] = (measurement == null || !measurement.IsValid || other == double.NaN) ? double.NaN : measurement[measurement.InternalUnits] * other;

			return result;
		}

		/// <summary>
		/// Returns a bare ratio, not a measurement. Both sides are read with measurement's
		/// InternalUnits key, so 6 over 2 in those units gives 3. A null or invalid side gives NaN.
		/// </summary>
		internal static double Divide<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			if (measurement != null && other != null && measurement.IsValid && other.IsValid)
			{
				return measurement[measurement.InternalUnits] / other[measurement.InternalUnits];
			}

			return double.NaN;
		}

		/// <summary>
		/// A zero divisor follows IEEE rules: a nonzero value over 0 gives an infinity, and 0 over
		/// 0 gives NaN.
		/// </summary>
		internal static T Divide<T, TUnits>(this T measurement, double other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			T result = new T();

			result.Units = measurement.Units;

			result[measurement.InternalUnits] = (measurement == null || !measurement.IsValid || other == double.NaN) ? double.NaN : measurement[measurement.InternalUnits] / other;

			return result;
		}

		/// <summary>
		/// Rounds up to a multiple of the increment, with both read in the increment's internal
		/// units. 7.3 with increment 2 gives ceiling(3.65) * 2 = 8, while -7.3 gives -6 because
		/// ceiling moves toward positive infinity. A zero increment gives NaN, since the infinite
		/// or NaN quotient times 0 is NaN.
		/// </summary>
		internal static T RoundTo_Ceiling<T, TUnits>(this T measurement, T roundingIncrement) where T : Measurement<TUnits>, new() where TUnits : System.Enum 
		{
			double value = measurement[roundingIncrement.InternalUnits];
			double increment = roundingIncrement[roundingIncrement.InternalUnits];
			double round = Math.Ceiling(value / increment) * increment;
			T result = new T();

			result[roundingIncrement.InternalUnits] = round;
			result.Units = measurement.Units;

			return result;
		}


		#endregion

		#region --- Comparative ---

		/// <summary>
		/// A null on either side returns false, and so does NaN under IEEE comparison. So
		/// IsLessThan and IsGreaterThanEqualTo can both be false for the same pair, and the same
		/// holds for the three comparisons below.
		/// </summary>
		internal static bool IsLessThan<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			if (measurement == null || other == null)
			{
				return false;
			}

			return measurement[measurement.InternalUnits] < other[measurement.InternalUnits];
		}

		internal static bool IsGreaterThan<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			if (measurement == null || other == null)
			{
				return false;
			}

			return measurement[measurement.InternalUnits] > other[measurement.InternalUnits];
		}

		internal static bool IsLessThanEqualTo<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			if (measurement == null || other == null)
			{
				return false;
			}

			return measurement[measurement.InternalUnits] <= other[measurement.InternalUnits];
		}

		internal static bool IsGreaterThanEqualTo<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			if (measurement == null || other == null)
			{
				return false;
			}

			return measurement[measurement.InternalUnits] >= other[measurement.InternalUnits];
		}

		/// <summary>
		/// Two nulls count as equal and one null as unequal. Otherwise both values are snapped to
		/// the nearest multiple of precision before an exact compare: with 1e-9, 2.0000000001 and
		/// 2.0000000003 both snap to 2 and are equal.
		/// </summary>
		internal static bool IsEqualTo<T, TUnits>(this T measurement, T other, double precision = 1e-09) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			if (measurement == null && other == null)
			{
				return true;
			}
			if (measurement == null || other == null)
			{
				return false;
			}

			double one = Math.Round((measurement[measurement.InternalUnits] / precision), 0) * precision;
			double two = Math.Round((other[measurement.InternalUnits] / precision), 0) * precision;

			return one == two;
		}

		/// <summary>
		/// Always uses IsEqualTo's default precision.
		/// </summary>
		internal static bool IsNotEqualTo<T, TUnits>(this T measurement, T other) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			return !measurement.IsEqualTo<T, TUnits>(other);
		}


		/// <summary>
		/// Reads the value, bounds and tolerance in the measurement's internal units and leaves the
		/// range test to ScalarMath.
		/// </summary>
		internal static bool IsBetweenInclusive<T, TUnits>(this T measurement, T min, T max, T tolerance) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			return ScalarMath.IsBetween_Inclusive(measurement[measurement.InternalUnits], min[measurement.InternalUnits], max[measurement.InternalUnits], tolerance[measurement.InternalUnits]);
		}

		internal static bool IsBetween_Exclusive<T, TUnits>(this T measurement, T min, T max, T tolerance) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{
			return ScalarMath.IsBetween_Exclusive(measurement[measurement.InternalUnits], min[measurement.InternalUnits], max[measurement.InternalUnits], tolerance[measurement.InternalUnits]);
		}
		#endregion

		#region --- Misc. ---

		/// <summary>
		/// Turns a raw number in the given units into the display text of a new T. Magnitudes at or
		/// beyond the fixed threshold print as -∞ or +∞, and NaN gives null. Any other value is set
		/// through the indexer in units and read back from DisplayValue.
		/// </summary>
		internal static string GetFormattedValue<T, TUnits>(this double value, TUnits units) where T : Measurement<TUnits>, new() where TUnits : System.Enum
		{ 
			if (double.IsNegativeInfinity(value) || value <= -1.4980776123852632e+307)
			{
				return "-∞";
			}
			if (double.IsPositiveInfinity(value) || value >= 1.4980776123852632e+307)
			{
				return "+∞";
			}

			if (double.IsNaN(value))
			{
				return null;
			}

			T inches = new T() { Units = units };

			inches[units] = value;

			return inches.DisplayValue;
		}

		/// <summary>
		/// Strips a leading zero-feet part and collapses a lone zero: 0' 6" becomes 6", and 1' 0
		/// 1/2" becomes 1' 1/2". The first pattern tries "0' 0" before "0' ".
		/// </summary>
		internal static string RemoveZeroes(this string input) 
		{
			string zeroInches = @"(^0' 0)|(^0' )";
			string zeroFractInches = @" 0 ";

			return Regex.Replace(Regex.Replace(input, zeroInches, string.Empty), zeroFractInches, " ");
		}

		/// <summary>
		/// An invalid length is replaced by defaultValue read as FractionalFootInches, whatever
		/// units the original used.
		/// </summary>
		internal static Length Validate(this Length value, double defaultValue) 
		{
			return value.IsValid ? value : new Length(defaultValue, LengthUnits.FractionalFootInches);
		}
		#endregion
	}
}
