using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using System;

namespace DirectShapeControl.Geometry.Utils
{
    /// <summary>
    /// Adjusts three linear parts (left, middle, right) so that their total length
    /// is rounded to a configurable step, and redistributes the result by tiers.
    /// Works equally well for imperial and metric units – unit‑agnostic.
    /// </summary>
    public class TierRounder
        // --- Public State & API ---
    {
        /// <summary>
        /// Defaults to the enum's zero value when a constructor leaves it unset, so the
        /// parameterless and granularity-only constructors round with that mode.
        /// </summary>
        private RoundingMode RoundingMode { get; set; }

        // Granularity/Metering step: the smallest unit the user can type.
        private Length Granularity { get; set; } = new("0' 1/32\"", LengthUnits.FractionalFootInches);

        public TierRounder() { }

        /// <summary>
        /// Stores the caller's Length as given, while the two-argument constructor stores a clone
        /// of it.
        /// </summary>
        public TierRounder(Length granularity) { Granularity = granularity; }

        public TierRounder(RoundingMode roundingMode) { RoundingMode = roundingMode; }

        public TierRounder(Length granularity, RoundingMode roundingMode)
        {
            this.Granularity = granularity.Clone();
            this.RoundingMode = roundingMode;
        }

        // Tier rounding tolerance (in Granularity units).
        private static readonly double Tolerance = Static.Constants.Geometry.E;

        /// <returns>
        /// A <see cref="RoundAdjustmentResult"/> containing:
        ///   • LeftAdjusted / RightAdjusted – parts after tiering,
        ///   • Total                               – rounded total,
        ///   • Adjustment                          – change applied (0 if total was already aligned),
        ///   • LeftTier / RightTier                – applied tiers.
        /// </returns>
        public RoundAdjustmentResult AdjustForRoundedTotal(Length leftAdjustment, Length middlePart, Length rightAdjustment, Length roundStep)
        {
            // ----------------------------------------------------
            // 1.  Validate inputs and normalise units
            // ----------------------------------------------------
            // How many Granularity steps are in one roundStep?
            double stepRatio = Math.Abs(roundStep / Granularity);
            // A step smaller than one Granularity by less than Tolerance counts as zero, since
            // every later division works in Granularity units.
            if (stepRatio < Tolerance)
                throw new ArgumentException("Round step must be non-zero.");

            // A non-integer ratio only logs a warning; the parity test below then uses the nearest
            // whole number of steps.
            if (!IsNearlyInteger(stepRatio, Tolerance))
                Log.Instance.Warn("Round step is not an integer multiple of granularity.");

            // Parity of the step count in Granularity units picks the split strategy; for example,
            // a 1/16" step over 1/32" granularity gives 2, which is even.
            bool evenNumberOfGranularitySteps = (long)Math.Round(stepRatio) % 2 == 0;

            // ----------------------------------------------------
            // 2.  Compute how far we are from a rounded total
            // ----------------------------------------------------
            Length sum = leftAdjustment + middlePart + rightAdjustment;
            // The rounding mode set at construction decides whether the total goes up, down or to
            // the nearest multiple.
            Length rounded = RoundToMultiple(sum, roundStep, RoundingMode);
            // Signed amount added to reach the rounded total; it is zero when the sum already lies
            // on a multiple.
            Length diff = rounded - sum;

            // How many Granularity steps are in that difference?
            double diffSteps = diff / Granularity;

            // ----------------------------------------------------
            // 3.  Split the difference into two tiers
            // ----------------------------------------------------
            double half = TruncateTowardZero(diffSteps / 2.0);
            // Odd part left after halving: diffSteps 5 gives half 2 and remainder 1, and diffSteps
            // -5 gives half -2 and remainder -1.
            long remainder =
                (long)Math.Round(diffSteps - 2.0 * half);   // –1,0,+1

            double leftSteps, rightSteps;

            // In both branches the left side absorbs any odd step, so the right side always gets
            // the truncated half.
            if (evenNumberOfGranularitySteps)
            {
                /*
                 • Even roundStep  → we can round down and then 'push' by as much as needed
                 */
                leftSteps = half;
                // For diffSteps 3, both sides start at 1, the total of 2 falls short of 3, and the
                // left side gets one more step.
                rightSteps = half;

                // Balance to nearest value
                long rawTotal = (long)Math.Round(leftSteps + rightSteps);
                long expected = (long)Math.Round(diffSteps);
                if (rawTotal != expected)
                {
                    // sign tells which way we stepped away from zero
                    long sign = expected - rawTotal;
                    // The difference is the signed whole-step shortfall (+1 or -1 for an odd
                    // count), added only to the left side.
                    leftSteps += sign;
                }
            }
            else
            {
                /*
                 • Odd roundStep   → we can't round down since it will be wrong
                 */
                leftSteps = half + remainder;
                // For diffSteps -3, half is -1 and remainder is -1, so left gets -2 and right gets
                // -1, summing back to -3.
                rightSteps = half;
            }

            // Steps are converted back to lengths here; a fractional diffSteps survives in half,
            // so the tiers can carry fractions of a Granularity step.
            var leftTier = Scale(Granularity, leftSteps);
            var rightTier = Scale(Granularity, rightSteps);

            // ----------------------------------------------------
            // 4.  Apply tiers to produce final parts
            // ----------------------------------------------------
            Length left = leftAdjustment + leftTier;
            Length right = rightAdjustment + rightTier;

            // Checks that the parts now add up to the rounded total; a gap beyond Tolerance is
            // only logged, and the result is still returned.
            double mismatch = (left + middlePart + right - rounded) / Granularity;
            if (Math.Abs(mismatch) > Tolerance)
                Log.Instance.Warn("Total mismatch after adjustments.");

            // Adjustment is the signed diff, not the sum of the tiers; the two differ only when a
            // mismatch was logged.
            return new RoundAdjustmentResult(left, right, rounded, diff, leftTier, rightTier);
        }

        /// <summary>Round <paramref name="value"/> to the nearest multiple of <paramref name="step"/>.</summary>
        private static Length RoundToMultiple(Length value, Length step, RoundingMode mode)
        {
            // Both operands are Lengths, so the quotient is unit-free; for example, 10.3" over a
            // 1" step gives 10.3.
            double ratio = value / step;           // double in “step” units

            double roundedRatio = mode switch
            {
                RoundingMode.Up => Math.Ceiling(ratio),
                RoundingMode.Down => Math.Floor(ratio),
                RoundingMode.Nearest => RoundAwayFromZero(ratio),
                _ => throw new NotImplementedException($"RoundingMode {mode} is not implemented.")
            };

            // Rounding is done in step units and then scaled back, so the result is an exact
            // multiple of step apart from floating-point error.
            return Scale(step, roundedRatio);      // unit‑aware × double
        }

        /// <summary>
        /// Classic "round half away from zero" for doubles.
        /// </summary>
        /// <param name="value">Value to round.</param>
        private static double RoundAwayFromZero(double value)
        {
            // Floor keeps frac in [0, 1) for negative values too, so -2.5 gives intPart -3 and
            // frac 0.5.
            double intPart = Math.Floor(value);
            double frac = value - intPart;

            if (frac > 0.5) return intPart + 1;
            // This is reached only for an exact .5, where positives go up (2.5 → 3) and negatives
            // stay at floor (-2.5 → -3).
            if (frac < 0.5) return intPart;

            // x.5 exactly – push away from zero
            return value >= 0 ? intPart + 1 : intPart;
        }

        /// <summary>
        /// Tolerance is absolute, not relative to value, so it has the same meaning for small and
        /// large ratios.
        /// </summary>
        private static bool IsNearlyInteger(double value, double tolerance)
            => Math.Abs(value - Math.Round(value)) <= tolerance;

        /// <summary>Avoids “½‑up / ½‑down” quirks of Math.Round.</summary>
        private static double TruncateTowardZero(double value)
            => value >= 0 ? Math.Floor(value) : Math.Ceiling(value);

        /// <summary>Scale a Length by a dimensionless factor.</summary>
        private static Length Scale(Length length, double factor) => length * factor;

    }
}
