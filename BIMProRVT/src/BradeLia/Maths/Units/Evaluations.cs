/*
 * Evaluates an EvaluationType operator on two operands, either as text or as numbers compared with
 * a tolerance. The two static tables map each operator to a comparison, and whether an operator is
 * a key in them decides which path a call takes. EvaluateAsMeasurement first tries each string as
 * a plain double, then through TryParseAsMeasurement as a Length, Weight or Angle. It falls back
 * to case-insensitive text comparison when an operand is neither. Failures are logged and give
 * false rather than throwing.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Ink;

namespace BradeLia.Maths.Units
{
    internal static class Evaluations
    {
        /// <summary>
        /// Null operands are treated as empty strings, so null equals "" and every string contains
        /// null.
        /// </summary>
        private static Dictionary<EvaluationType, Func<string, string, StringComparison, bool>> stringComparisonMap = new()
        {
            {EvaluationType.BeginsWith, (left, right, comparison) => (left??string.Empty).StartsWith((right??string.Empty), comparison) },
            {EvaluationType.DoesNotBeginWith, (left, right, comparison) => !(left??string.Empty).StartsWith((right??string.Empty), comparison) },
            {EvaluationType.Contains, (left, right, comparison) => (left??string.Empty).Contains(right??string.Empty, comparison) },
            {EvaluationType.DoesNotContain, (left, right, comparison) => !(left??string.Empty).Contains(right??string.Empty, comparison) },
            {EvaluationType.EndsWith, (left, right, comparison) => (left??string.Empty).EndsWith(right??string.Empty, comparison) },
            {EvaluationType.DoesNotEndWith, (left, right, comparison) => !(left??string.Empty).EndsWith(right??string.Empty, comparison) },
            {EvaluationType.EqualTo, (left, right, comparison) => (left ?? string.Empty).Equals(right ?? string.Empty, comparison)},
            {EvaluationType.NotEqualTo, (left, right, comparison) => !(left ?? string.Empty).Equals(right ?? string.Empty, comparison)},
        };
        /// <summary>
        /// EqualTo and NotEqualTo are keys here and in the string table, so they count as both
        /// kinds of operator, while the begins/contains/ends operators are string-only and the four
        /// ordering operators numeric-only. Each entry hands the tolerance to ScalarMath unchanged.
        /// </summary>
        private static Dictionary<EvaluationType, Func<double, double, double, bool>> scalarMathMap = new()
        {
            {EvaluationType.IsGreaterThan, (left, right, tolerance) => ScalarMath.IsGreaterThan(left, right, tolerance) },
            {EvaluationType.IsGreaterThanOrEqualTo, (left, right, tolerance) => ScalarMath.IsGreaterThanEqualTo(left, right, tolerance) },
            {EvaluationType.IsLessThan, (left, right, tolerance) => ScalarMath.IsLessThan(left, right, tolerance) },
            {EvaluationType.IsLessThanOrEqualTo, (left, right, tolerance) => ScalarMath.IsLessThanEqualTo(left, right, tolerance) },
            {EvaluationType.EqualTo, (left, right, tolerance) => ScalarMath.IsAlmostEqualTo(left, right, tolerance)},
            {EvaluationType.NotEqualTo, (left, right, tolerance) => !ScalarMath.IsAlmostEqualTo(left, right, tolerance)},
        };

        #region EXTENSION METHODS

        /// <summary>
        /// EvaluateAsMeasurement and the double overload of Evaluate use this to choose numeric
        /// comparison over text.
        /// </summary>
        internal static bool IsNumericEvaluation(this EvaluationType evaluation)
        {
            return scalarMathMap.ContainsKey(evaluation);
        }
        /// <summary>
        /// True for the text operators and also for EqualTo and NotEqualTo, which are numeric as
        /// well.
        /// </summary>
        internal static bool IsStringEvaluation(this EvaluationType evaluation)
        {
            return stringComparisonMap.ContainsKey(evaluation);
        }
        /// <summary>
        /// Non-numeric operators, and operands that parse neither as plain numbers nor as
        /// measurements, fall back to a case-insensitive string comparison.
        /// </summary>
        internal static bool EvaluateAsMeasurement(this EvaluationType evaluationType
            , string left
            , string right
            , double tolerance = 0.000000001
            , bool allowUnitless = true)
        {
            // The lambda defers the text comparison so it runs only on the fallback paths, always
            // invariant and case-insensitive whatever the caller wants.
            Func<bool> stringFallback = () => evaluationType.EvaluateAsStringComparison(left, right, StringComparison.InvariantCultureIgnoreCase);
            if (!evaluationType.IsNumericEvaluation())
            {
                return stringFallback.Invoke();
            }

            // With allowUnitless true a null side gets past this check, fails both parses below
            // and reaches the text fallback, where null counts as empty, so null EqualTo "" is
            // true.
            if (!allowUnitless 
                && ( left is null || right is null))
            {
                Log.Instance.Debug($"null value provided when units are required: {left} {evaluationType} {right}");
                return false;
            }

            // A bare number parses here first, so "5" is unitless and never tried as a
            // measurement.
            var leftIsUnitless = double.TryParse(left, out var leftDouble);
            var rightIsUnitless = double.TryParse(right, out var rightDouble);
            // When units are required a bare number on either side is rejected, so "5" compared
            // with "3 ft" gives false even if the other side is a valid measurement.
            if(!allowUnitless 
                && (leftIsUnitless || rightIsUnitless))
            {
                Log.Instance.Debug($"Unitless value provided when units are required: {left} {evaluationType} {right}");
                return false;
            }
            // These stay null for a unitless side, which keeps unitsAreEqual false, so a
            // number-against-measurement pair is accepted only through oneIsUnitless.
            IDisplayValueParsible parsedLeft = null;
            var isLeftMeasurement = false;
            IDisplayValueParsible parsedRight = null;
            var isRightMeasurement = false;
            // The assignment inside the condition records whether the measurement parse worked; it
            // runs only when the text is not a plain number.
            var leftValue = leftIsUnitless
                ? leftDouble
                : (isLeftMeasurement = left.TryParseAsMeasurement(out parsedLeft)) 
                    ? parsedLeft != null ? parsedLeft.Value : double.NaN 
                    : double.NaN;
            // A left side that is neither a number nor a measurement goes to text comparison
            // before the right side is parsed. For an ordering operator such as IsLessThan, which
            // has no text entry, that path logs and returns false.
            if (!leftIsUnitless && !isLeftMeasurement)
            { return stringFallback.Invoke(); }

            var rightValue = rightIsUnitless
                ? rightDouble
                : (isRightMeasurement = right.TryParseAsMeasurement(out parsedRight))
                    ? parsedRight != null ? parsedRight.Value : double.NaN
                    : double.NaN;
            if (!rightIsUnitless && !isRightMeasurement)
            { return stringFallback.Invoke(); }

            // A unitless side is compared directly against the other side's internal value, with
            // no unit conversion.
            bool oneIsUnitless = (allowUnitless && (rightIsUnitless || leftIsUnitless));
            // Both sides must parse to the same measurement type, so a length never compares
            // against an angle.
            var unitsAreEqual = parsedLeft != null && parsedRight != null && (parsedLeft?.GetType() == parsedRight?.GetType());

            // Worked cases: two bare numbers pass because both are unitless, and "5" against a
            // parsed length passes with allowUnitless true. A Length against a Weight fails
            // because their types differ.
            var valid = oneIsUnitless || unitsAreEqual;
            if (!valid)
            {
                Log.Instance.Debug($"Invalid copmarison: {left} {evaluationType} {right}, allow unitless: {allowUnitless}");
                return false;
            }

            // Values are compared in each type's internal units, so "1 ft" and "12 in" compare as
            // equal lengths.
            return evaluationType.evaluateAsNumericComparison(leftValue
                , rightValue
                , tolerance);
        }
        /// <summary>
        /// Only text operators are evaluated; a numeric-only operator such as IsGreaterThan returns
        /// false here without logging.
        /// </summary>
        internal static bool Evaluate(this EvaluationType evaluationType
            , string value
            , string other
            , StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase)
        {
            if (!evaluationType.IsStringEvaluation())
            { return false; }
            return evaluationType.EvaluateAsStringComparison(value, other, stringComparison);
        }
        /// <summary>
        /// Non-numeric operators compare the numbers' default ToString text, so 12.5 BeginsWith 12
        /// compares "12.5" with "12" and gives true.
        /// </summary>
        internal static bool Evaluate(this EvaluationType evaluationType
            , double value
            , double other
            , double tolerance = 0.000000001
            , StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase)
        {
            if (!evaluationType.IsNumericEvaluation())
            { return evaluationType.EvaluateAsStringComparison(value.ToString(), other.ToString(), stringComparison); }
            return evaluationType.evaluateAsNumericComparison(value, other, tolerance);
        }
        internal static bool TryParseAsMeasurement(this string stringValue, out IDisplayValueParsible parsed)
        {
            // Set first so every false return leaves parsed null, and a null string returns before
            // anything is logged.
            parsed = null;
            if (stringValue is null)
            { return false; }

            // Parsing order matters: text readable as both a Length and an Angle is taken as a
            // Length.
            var length = new Length(stringValue);
            // A result counts only when the text parsed and the measurement is valid; Angle, for
            // one, sets StringParseSuccess false when its unit text is not recognised.
            if (length.StringParseSuccess && length.IsValid)
            {
                parsed = length;
                return length.IsValid;
            }
            var weight = new Weight(stringValue);
            if (weight.StringParseSuccess && weight.IsValid)
            {
                parsed = weight;
                return weight.IsValid;
            }
            // Angle is tried last, so it gets only text that neither Length nor Weight accepted.
            var angle = new Angle(stringValue);
            if(angle.StringParseSuccess && angle.IsValid)
            {
                parsed = angle;
                return angle.IsValid;
            }

            Log.Instance.Debug($"Value {stringValue} could not be parsed as a measurement");
            return false;
        }
        #endregion

        #region HELPERS


        internal static bool EvaluateAsStringComparison(this EvaluationType evaluationType
            , string value
            , string other
            , StringComparison comparison)
        {
            // Guards the lookup so an operator with no text entry logs and returns false instead
            // of throwing a missing-key exception.
            if (!stringComparisonMap.ContainsKey(evaluationType))
            {
                Log.Instance.Debug($"{evaluationType} is not value for string comparison.");
                return false;
            }
            return stringComparisonMap[evaluationType](value, other, comparison);
        }
        /// <summary>
        /// NaN operands, such as a failed fraction, log an error and give false for every operator,
        /// NotEqualTo included.
        /// </summary>
        private static bool evaluateAsNumericComparison(this EvaluationType evaluationType
            , double value
            , double other
            , double tolerance = 0.000000001)
        {
            // One guard covers both NaN operands and operators absent from the numeric table, and
            // both log at error level with a stack trace.
            if (double.IsNaN(value)
                || double.IsNaN(other)
                || !scalarMathMap.ContainsKey(evaluationType))
            {
                Log.Instance.Error($"Non-numeric calculation: {value} {evaluationType} {other}.", new StackTrace());
                return false;
            }
            return scalarMathMap[evaluationType](value, other, tolerance);
        }
        #endregion

    }
}
