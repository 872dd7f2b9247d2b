/*
 * Keeps a fixed table of hex-nut sizes by bolt size and picks the row for a given rod size, where
 * each row holds an outer size and a thickness. The static constructor builds the list once.
 * GetDimensionsBySize scans the list in order and returns the first row large enough, or the last
 * row when the request exceeds every bolt size. Some lengths are parsed from feet-inch strings
 * such as 0' 0 7/32", and others are built from plain decimal-inch numbers.
 */
using BradeLia.Maths.Units;
using BradeLia.Net;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeModel.Hardware.HardwareDimensions
{
    public class HexNutDimensions
    {
        /// <summary>
        /// Order matters: rows ascend by bolt size, and the lookup stops at the first one that
        /// fits.
        /// </summary>
        private static readonly IEnumerable<HexNutDimensions> _dimensions;

        static HexNutDimensions()
        {
            _dimensions = new List<HexNutDimensions>()
            {
                new HexNutDimensions(boltSize : new Length("1/8\"", LengthUnits.FractionalFootInches),outerRadius:new Length("7/16\"", LengthUnits.FractionalFootInches),thickness: new Length("0' 0 7/32\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("1/4\"", LengthUnits.FractionalFootInches),outerRadius:new Length("7/16\"", LengthUnits.FractionalFootInches),thickness: new Length("0' 0 7/32\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("3/8\"", LengthUnits.FractionalFootInches),outerRadius:new Length("0' 0 21/32\"", LengthUnits.FractionalFootInches),thickness: new Length("0' 0 21/64\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("1/2\"", LengthUnits.FractionalFootInches),outerRadius:new Length("7/8\"", LengthUnits.FractionalFootInches),thickness: new Length("0' 0 7/16\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("5/8\"", LengthUnits.FractionalFootInches),outerRadius:new Length(1.083, LengthUnits.DecimalInches),thickness: new Length("0' 0 35/64\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("3/4\"", LengthUnits.FractionalFootInches),outerRadius:new Length(1.299, LengthUnits.DecimalInches),thickness: new Length("0' 0 41/64\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("7/8\"", LengthUnits.FractionalFootInches),outerRadius:new Length(1.516, LengthUnits.DecimalInches),thickness: new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("1\"", LengthUnits.FractionalFootInches),outerRadius:new Length(1.732, LengthUnits.DecimalInches),thickness: new Length("0' 0 55/64\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("1 1/4\"", LengthUnits.FractionalFootInches),outerRadius:new Length(2.165, LengthUnits.DecimalInches),thickness: new Length("0' 1 1/16\"", LengthUnits.FractionalFootInches)),
                new HexNutDimensions(boltSize : new Length("1 1/2\"", LengthUnits.FractionalFootInches),outerRadius:new Length(2.598, LengthUnits.DecimalInches),thickness: new Length("0' 1 9/32\"",LengthUnits.FractionalFootInches)),
            };
        }

        /// <summary>
        /// The outerRadius argument is stored in OuterDiameter, so callers read it under that
        /// property name.
        /// </summary>
        protected HexNutDimensions(Length boltSize, Length outerRadius, Length thickness)
        {
            BoltSize = boltSize;
            OuterDiameter = outerRadius;
            Thickness = thickness;
        }

        public Length Thickness { get; protected set; }
        public Length BoltSize { get; protected set; }
        public Length OuterDiameter { get; protected set; }

        /// <summary>
        /// Same rule as the washer lookups, written as a loop: a rod size between the 5/8" and 3/4"
        /// rows gets the 3/4" row, since 3/4" is the first bolt size not below it.
        /// </summary>
        public static HexNutDimensions GetDimensionsBySize(double rodSize)
        {
            foreach (var distance in _dimensions)
            {
                if (rodSize <= distance.BoltSize.Value)
                {
                    return distance;
                }
            }

            // Reached only when the rod size exceeds every row, including the 1 1/2" one; the
            // largest nut is returned instead of null.
            return _dimensions.Last();
        }
    }
}
