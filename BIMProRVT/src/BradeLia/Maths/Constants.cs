using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;

namespace BradeLia.Maths
{
    /// <summary>
    /// Constant values in linear feet.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Values in decimal feet. For example, one inch is 1/12 ≈ 0.083333 ft.
        /// </summary>
        public const double OneInch_DecimalFeet = 1 / 12.0;
        /// <summary>
        /// 1/32 × 1/12 = 1/384 ≈ 0.0026042 ft.
        /// </summary>
        public const double OneThirtySecondInch_DecimalFeet = (1 / 32.0) * OneInch_DecimalFeet;
        /// <summary>
        /// A quarter inch: 0.25/12 ≈ 0.0208333 ft.
        /// </summary>
        public const double OneFourInch_DecimalFeet = 0.25 * OneInch_DecimalFeet;
        /// <summary>
        /// 1/24 ft, which is half an inch.
        /// </summary>
        public const double OneTwoInch_DecimalFeet = (1 / 24.0);

        /// <summary>
        /// π/180 ≈ 0.0174533 rad.
        /// </summary>
        public const double OneDegree_Radians = 1 * (System.Math.PI / 180);

        /// <summary>
        /// Ninety degrees is equal to (pi / 2) radians.
        /// </summary>
        public const double NinetyDegrees_Radians = 90 * (System.Math.PI / 180);

        /// <summary>
        /// Value used for approximate float calculations.
        /// </summary>
        public const double FloatPrecision = 0.001;

        /// <summary>
        /// Value used for approximate double calculations.
        /// </summary>
        public const double DoublePrecision = 0.000001;

        /// <summary>
        /// Value used for fabric duct slope.
        /// </summary>
        internal const int SlopeInchDenominator = 128;
    }
}
