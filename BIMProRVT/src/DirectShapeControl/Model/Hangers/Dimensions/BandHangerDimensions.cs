/*
 * Holds a fixed table of band hanger measurements, one row per MEP size in ascending order, and
 * picks a row by size. Each row is built through the protected constructor, which turns the seven
 * tabulated lengths into the values passed to the mono-rod base, partly derived from material
 * thickness. GetDimensionsBySize scans the table from smallest to largest and falls back to the
 * last row. MaxMepSize is computed once from the same table when the type is initialized.
 */
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Dimensions
{
    /// <summary>
    /// Instances are immutable from outside and can only be created by this type or subclasses, so
    /// lookups always return one of the shared table rows rather than a new object.
    /// </summary>
    public class BandHangerDimensions : Base.MonoRodHangerDimensions
    {
        #region Static Members
        /// <summary>
        /// Dimensions of the various sizes (ordered by increasing MEP size).
        /// </summary>
        private static readonly IEnumerable<BandHangerDimensions> _dimensions = new List<BandHangerDimensions>()
        {
            new BandHangerDimensions(new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 13/16\"", LengthUnits.FractionalFootInches), new Length("0' 2 15/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/8\"", LengthUnits.FractionalFootInches), new Length(0.005208333333333333, LengthUnits.DecimalFeet), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 2 1/16\"", LengthUnits.FractionalFootInches), new Length("0' 2 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 5/16\"", LengthUnits.FractionalFootInches), new Length(0.005208333333333333, LengthUnits.DecimalFeet), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 1\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 2 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 2 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 7/16\"", LengthUnits.FractionalFootInches), new Length(0.005208333333333333, LengthUnits.DecimalFeet), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 2 9/16\"", LengthUnits.FractionalFootInches), new Length("0' 3 7/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 13/16\"", LengthUnits.FractionalFootInches), new Length(0.005208333333333333, LengthUnits.DecimalFeet), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 2 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 3 11/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 15/16\"", LengthUnits.FractionalFootInches), new Length(0.005208333333333333, LengthUnits.DecimalFeet), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            
            new BandHangerDimensions(new Length("0' 2\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 3\"", LengthUnits.FractionalFootInches), new Length("0' 4 3/6\"", LengthUnits.FractionalFootInches), new Length("0' 2 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 2 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 3 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 5 5/16\"", LengthUnits.FractionalFootInches), new Length("0' 3\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 3\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 4 1/4\"", LengthUnits.FractionalFootInches), new Length("0' 6\"", LengthUnits.FractionalFootInches), new Length("0' 3 5/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 3 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 4 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 6 1/2\"", LengthUnits.FractionalFootInches), new Length("0' 3 9/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 4\"", LengthUnits.FractionalFootInches), new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 4 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 7 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 3 13/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches)),

            new BandHangerDimensions(new Length("0' 5\"", LengthUnits.FractionalFootInches), new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 5 11/16\"", LengthUnits.FractionalFootInches), new Length("0' 8 7/16\"", LengthUnits.FractionalFootInches), new Length("0' 4 5/8\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/4\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 6\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 6 3/8\"", LengthUnits.FractionalFootInches), new Length("0' 9 11/16\"", LengthUnits.FractionalFootInches), new Length("0' 5 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 1/8\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches)),
            new BandHangerDimensions(new Length("0' 8\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches), new Length("0' 7 9/16\"", LengthUnits.FractionalFootInches), new Length("0' 11 7/8\"", LengthUnits.FractionalFootInches), new Length("0' 6 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 0 3/16\"", LengthUnits.FractionalFootInches), new Length("0' 1 1/2\"", LengthUnits.FractionalFootInches))
        };
        #endregion

        #region Static Properties
        /// <summary>
        /// Static initializers run in text order, so this must stay below the table field; moved
        /// above it, the table would still be null and Select would throw during type
        /// initialization. Max needs Length values to be comparable.
        /// </summary>
        public static Length MaxMepSize { get; } = _dimensions
            .Select(d => d.MepSize)
            .Max();
        #endregion

        #region Properties
        /// <summary>
        /// Tabulated value kept as given and also used in the constructor to derive the last base
        /// argument.
        /// </summary>
        public Length B { get; protected set; }
        /// <summary>
        /// Tabulated value kept as given; nothing in this type derives anything from it.
        /// </summary>
        public Length C { get; protected set; }
        /// <summary>
        /// A plain double rather than a Length, in whatever units TopExtension.Value uses.
        /// </summary>
        public double TopExtensionOffset { get; protected set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Derived base arguments, traced with the first row (size 1/2", thickness 0.0052083 ft =
        /// 1/16", b = 1 13/16", take-out 1 1/8"): half of size plus thickness gives 0.5 × (0.5 +
        /// 0.0625) = 0.28125"; twice the thickness gives 1/8"; b minus take-out minus twice the
        /// thickness gives 1.8125 − 1.125 − 0.125 = 0.5625". Whether that last value can go
        /// negative depends only on the tabulated numbers.
        /// </summary>
        protected BandHangerDimensions(Length mepSize, Length rodSize, Length b, Length c, Length rodTakeOut, Length materialThickness, Length materialWidth) 
            : base(mepSize, 
                 rodSize, 
                 0.5d * (mepSize + materialThickness),
                 materialThickness,
                 materialWidth,
                 2d * materialThickness,
                 rodTakeOut, 
                 b - rodTakeOut - 2d * materialThickness)
        {
            B = b;
            C = c;
            
            // Reads TopExtension from the base, which is already set because the base constructor
            // finishes before this body runs. With a TopExtension value of 2, the offset is 0.6.
            TopExtensionOffset = 0.3d * TopExtension.Value;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the first row whose size is at least the requested one, so an exact match
        /// returns that row and a size between two rows rounds up. For example, a value between the
        /// 2" and 2 1/2" rows yields the 2 1/2" row. Zero or negative input yields the smallest
        /// row. The result depends on the table staying sorted ascending. The argument is compared
        /// with MepSize.Value, so callers must pass it in the same units as that Value.
        /// </summary>
        public static BandHangerDimensions GetDimensionsBySize(double mepSize)
        {
            foreach (BandHangerDimensions entry in _dimensions)
            {
                // Returning here on the first hit is what makes this round up rather than pick the
                // nearest size.
                if (mepSize <= entry.MepSize.Value) return entry;
            }
            // Sizes above MaxMepSize get the largest row instead of null or an exception, so
            // callers cannot tell from the result that the request was out of range.
            return _dimensions.Last();
        }
        #endregion
    }
}
