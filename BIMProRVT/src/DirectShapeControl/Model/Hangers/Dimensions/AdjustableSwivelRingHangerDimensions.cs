/*
 * Holds a fixed, size-ordered table of geometry for adjustable swivel ring hangers and picks one
 * row for a requested pipe size. A static constructor builds the twelve rows once, from nominal
 * 1/2" to 8", and then records the largest size in MaxMepSize. Each row's constructor derives the
 * values passed to the MonoRodHangerDimensions base from the raw table values B, C, F, G and the
 * material thickness. It also derives the swivel nut measures. Callers only read rows through
 * GetDimensionsBySize, which depends on the table staying in ascending size order.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model.Hangers.Dimensions.Base;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    /// <summary>
    /// Instances are only built by the protected constructor, so the rows in the static table are
    /// the only instances this class creates itself.
    /// </summary>
    public class AdjustableSwivelRingHangerDimensions : MonoRodHangerDimensions
    {
        /// <summary>
        /// Ordered ascending by MepSize; GetDimensionsBySize returns the first row that fits, so a
        /// row inserted out of order would shadow the larger rows after it.
        /// </summary>
        private static readonly IEnumerable<AdjustableSwivelRingHangerDimensions> _dimensions;

        /// <summary>
        /// Set once in the static constructor after the table exists; with the current ascending
        /// table it equals the 8" row's MepSize.
        /// </summary>
        public static Length MaxMepSize { get; }

        /// <summary>
        /// Table value that, with C, gives the swivel nut top part length (B - C); in every row B
        /// exceeds C, by 7/8" to 1 1/4".
        /// </summary>
        public Length B { get; private set; }

        /// <summary>
        /// Table value that is split into the last two base arguments, which always sum back to C.
        /// </summary>
        public Length C { get; private set; }
        /// <summary>
        /// Table value added to half the pipe size to form one of the base arguments.
        /// </summary>
        public Length F { get; private set; }

        /// <summary>
        /// Passed straight to the base constructor as well as kept here; it is 5/8" up to the 2"
        /// row and 3/4" from 2 1/2" on.
        /// </summary>
        public Length G { get; private set; }

        /// <summary>
        /// Plain double: 30% of TopExtension.Value, so it is in whatever unit Length.Value uses,
        /// not a Length.
        /// </summary>
        public double TopExtensionOffset { get; private set; }

        /// <summary>
        /// Derived as B - C rather than read from the table; e.g. the 2" row gives 3 1/4" - 2 3/8"
        /// = 7/8".
        /// </summary>
        public Length SwivelNutTopPartLength { get; private set; }

        /// <summary>
        /// Taken directly from the table; 1/4" in every row.
        /// </summary>
        public Length SwivelNutBotPartLength { get; private set; }

        /// <summary>
        /// Taken directly from the table; 1/2" up to the 4" row, 5/8" from 5" on, following the rod
        /// size change.
        /// </summary>
        public Length SwivelNutTopPartDiameter { get; private set; }

        /// <summary>
        /// Taken directly from the table; 9/16" up to the 4" row, 11/16" from 5" on.
        /// </summary>
        public Length SwivelNutBotPartDiameter { get; private set; }

        /// <summary>
        /// The base arguments are computed inline, so everything they use must be a parameter or a
        /// static member; the static ComputeTopExtension is needed for that reason. For the 2" row
        /// the top extension is 0.5 * (2" + 1/8") = 1 1/16". The next argument is 1/8" + 1/8" =
        /// 1/4". F + half size is 1 1/8" + 1" = 2 1/8", and C minus that is 2 3/8" - 2 1/8" = 1/4".
        /// Across all rows that last value stays positive, from 3/16" to 5/16".
        /// </summary>
        protected AdjustableSwivelRingHangerDimensions(Length mepSize, Length rodSize, Length b, Length c, Length f,
            Length g, Length materialThickness, Length nutTopDiameter, Length nutBotDiameter, Length nutBotLength) :
            base(mepSize, rodSize, ComputeTopExtension(mepSize, materialThickness), materialThickness, g, 2 * materialThickness,
                f + 0.5 * mepSize, c - f - 0.5 * mepSize)
        {
            // The base constructor has already run when this body starts, so base-derived members
            // such as TopExtension are ready to read below.
            B = b;
            C = c;
            F = f;
            G = g;

            // Reads the TopExtension the base stored from ComputeTopExtension; for the 2" row that
            // is 0.3 of the raw value of 1 1/16".
            TopExtensionOffset = 0.3 * TopExtension.Value;
            // Must come after B and C are assigned above, since it reads the properties and not
            // the parameters.
            SwivelNutTopPartLength = B - C;
            SwivelNutTopPartDiameter = nutTopDiameter;
            SwivelNutBotPartDiameter = nutBotDiameter;
            SwivelNutBotPartLength = nutBotLength;
        }

        /// <summary>
        /// Returns the first row, in table order, whose MepSize.Value is at or above the requested
        /// size, so a request rounds up to the next tabulated size. The argument is a raw double
        /// compared against MepSize.Value, so it must be in that same unit. Example: a value equal
        /// to 1 1/8" skips the 1/2", 3/4" and 1" rows and returns the 1 1/4" row. An exact match
        /// returns that row itself.
        /// </summary>
        public static AdjustableSwivelRingHangerDimensions GetDimensionsBySize(double mepSize)
        {
            foreach (var dimension in _dimensions)
                if (mepSize <= dimension.MepSize.Value)
                    return dimension;
            // Any size above the largest row, 8", falls back to the last row rather than failing,
            // so oversized pipes get the 8" geometry.
            return _dimensions.Last();
        }

        /// <summary>
        /// Top extension is half the sum of pipe size and material thickness; e.g. 8" with 3/16"
        /// gives 4 3/32".
        /// </summary>
        private static Length ComputeTopExtension(Length mepSize, Length materialThickness)
        {
            return 0.5 * (mepSize + materialThickness);
        }

        #region Dimensions 

        /// <summary>
        /// Runs once before the first use of the class's static or instance members, so the table
        /// and MaxMepSize are ready before any lookup or instance use.
        /// </summary>
        static AdjustableSwivelRingHangerDimensions()
        {
            // Decimal-feet value used as the material thickness of the five smallest rows; larger
            // rows give thickness in fractional inches instead.
            const double rodMetallicOffset = 0.005208333333333333;

            // Rows must stay in ascending mepSize order for GetDimensionsBySize and for the
            // last-row fallback. Rod size is 3/8" through the 4" row and 1/2" from 5" on. Material
            // thickness goes from the constant to 1/8" at 2" and to 3/16" at 8". Every argument is
            // named, so the order in which they are written here does not need to match the
            // constructor's parameter order.
            _dimensions = new List<AdjustableSwivelRingHangerDimensions>
            {
                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length(rodMetallicOffset, LengthUnits.DecimalFeet),
                    b: new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 2\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1 9/16\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length(rodMetallicOffset, LengthUnits.DecimalFeet),
                    b: new Length("0' 2 3/4\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 1 7/8\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1 5/16\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 1\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length(rodMetallicOffset, LengthUnits.DecimalFeet),
                    b: new Length("0' 2 9/16\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 1 11/16\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length(rodMetallicOffset, LengthUnits.DecimalFeet),
                    b: new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 1 3/4\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length(rodMetallicOffset, LengthUnits.DecimalFeet),
                    b: new Length("0' 2 3/4\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 1 7/8\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 0 7/8\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 2\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches),
                    b: new Length("0' 3 1/4\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 2 3/8\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches),
                    b: new Length("0' 4\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 2 3/4\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1 5/16\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 3\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches),
                    b: new Length("0' 3 13/16\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 2 15/16\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1 3/16\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 4\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches),
                    b: new Length("0' 4 11/16\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 3 13/16\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1 9/16\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 5\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches),
                    b: new Length("0' 5 5/16\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 4 3/8\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 1 9/16\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 11/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 6\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches),
                    b: new Length("0' 6 11/16\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 5 9/16\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 2 1/4\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 11/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches)),

                new AdjustableSwivelRingHangerDimensions(
                    mepSize: new Length("0' 8\"", LengthUnits.FractionalFootInches),
                    rodSize: new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    materialThickness: new Length("0' 0 3/16\"", LengthUnits.FractionalFootInches),
                    b: new Length("0' 8 9/16\"", LengthUnits.FractionalFootInches),
                    c: new Length("0' 7 9/16\"", LengthUnits.FractionalFootInches),
                    f: new Length("0' 3 1/4\"", LengthUnits.FractionalFootInches),
                    g: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    nutTopDiameter: new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    nutBotDiameter: new Length("0' 0 11/16\"", LengthUnits.FractionalFootInches),
                    nutBotLength: new Length("0' 0 1/4\"", LengthUnits.FractionalFootInches))
            };

            // Must follow the table assignment because it reads _dimensions. It takes the Max over
            // all rows rather than the last row, so it does not depend on the ordering.
            MaxMepSize = _dimensions.Select(d => d.MepSize).Max();
        }

        #endregion
    }
}
