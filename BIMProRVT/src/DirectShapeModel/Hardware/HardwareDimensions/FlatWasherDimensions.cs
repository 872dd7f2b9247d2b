/*
 * Holds a fixed table of flat-washer sizes and answers lookups by bolt size, where each row pairs
 * a bolt size with an outer radius and a thickness. The static constructor fills the table once,
 * before first use. GetDimensionsBySize walks the table in stored order and returns the first row
 * whose bolt size is not smaller than the request, or the largest row when none is.
 */
using BradeLia.Maths.Units;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeModel.Hardware.HardwareDimensions
{
    public class FlatwasherDimensions
    {
        /// <summary>
        /// Rows are kept in ascending bolt-size order, and the lookup returns the first match, so
        /// inserting a row out of order would let a larger washer win over a closer one.
        /// </summary>
        private static readonly IEnumerable<FlatwasherDimensions> _dimensions;

        static FlatwasherDimensions()
        {
            _dimensions = new List<FlatwasherDimensions>()
            {
                new FlatwasherDimensions(boltSize : new Length("1/8\"", LengthUnits.FractionalFootInches),outherRadius:new Length("0.734\"", LengthUnits.DecimalInches),thickness: new Length("0.08\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("1/4\"", LengthUnits.FractionalFootInches),outherRadius:new Length("0.734\"", LengthUnits.DecimalInches),thickness: new Length("0.08\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("3/8\"", LengthUnits.FractionalFootInches),outherRadius:new Length("1.000\"", LengthUnits.DecimalInches),thickness: new Length("0.104\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("1/2\"", LengthUnits.FractionalFootInches),outherRadius:new Length("3/4\"", LengthUnits.FractionalFootInches),thickness: new Length("0.132\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("5/8\"", LengthUnits.FractionalFootInches),outherRadius:new Length("1.375\"", LengthUnits.DecimalInches),thickness: new Length("0.160\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("3/4\"", LengthUnits.FractionalFootInches),outherRadius:new Length("2.000\"", LengthUnits.DecimalInches),thickness: new Length("0.177\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("7/8\"", LengthUnits.FractionalFootInches),outherRadius:new Length("2.250\"", LengthUnits.DecimalInches),thickness: new Length("0.192\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("1\"", LengthUnits.FractionalFootInches),outherRadius:new Length("2.250\"", LengthUnits.DecimalInches),thickness: new Length("0.192\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("1 1/4\"", LengthUnits.FractionalFootInches),outherRadius:new Length("3.000\"", LengthUnits.DecimalInches),thickness: new Length("0.192\"", LengthUnits.DecimalInches)),
                new FlatwasherDimensions(boltSize : new Length("1 1/2\"", LengthUnits.FractionalFootInches),outherRadius:new Length("3.500\"", LengthUnits.DecimalInches),thickness: new Length("0.213\"", LengthUnits.DecimalInches)),
            };
        }

        /// <summary>
        /// Protected, so rows come only from the static table or a subclass; the three lengths are
        /// stored as given, with no null or range checks.
        /// </summary>
        protected FlatwasherDimensions(Length boltSize, Length outherRadius, Length thickness)
        {
            BoltSize = boltSize;
            OutherRadius = outherRadius;
            Thickness = thickness;
        }

        public Length Thickness { get; protected set; }
        public Length BoltSize { get; protected set; }
        public Length OutherRadius { get; protected set; }

        /// <summary>
        /// The double is compared against BoltSize.Value, so it must be in the unit that Value
        /// reports. A request between the 1/4" and 3/8" rows returns the 3/8" row, and an exact
        /// match returns its own row. Anything above 1 1/2" falls back to the 1 1/2" row.
        /// </summary>
        public static FlatwasherDimensions GetDimensionsBySize(double boltSize) =>
            _dimensions.FirstOrDefault(x => boltSize <= x.BoltSize.Value) ?? _dimensions.Last();
    }
}
