/*
 * Gives square-washer dimensions for a bolt size from a fixed table that the static constructor
 * builds once. Every row has the same 1 5/8" side length. Thickness steps up with bolt size, using
 * the same values as the flat-washer table. GetDimensionsBySize returns the first row whose bolt
 * size is not below the request, falling back to the largest row.
 */
using BradeLia.Maths.Units;
using BradeLia.Net;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeModel.Hardware.HardwareDimensions
{
    public class SquareWasherDimensions
    {
        /// <summary>
        /// Rows ascend by bolt size, and the lookup returns the first fit, so order decides the
        /// result.
        /// </summary>
        private static readonly IEnumerable<SquareWasherDimensions> _dimensions;

        static SquareWasherDimensions()
        {
            _dimensions = new List<SquareWasherDimensions>()
            {
                new SquareWasherDimensions(boltSize : new Length("1/8\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.08\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("1/4\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.08\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("3/8\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.104\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("1/2\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.132\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("5/8\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.160\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("3/4\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.177\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("7/8\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.192\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("1\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.192\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("1 1/4\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.192\"", LengthUnits.DecimalInches)),
                new SquareWasherDimensions(boltSize : new Length("1 1/2\"", LengthUnits.FractionalFootInches), sideLength:new Length("1 5/8\"",LengthUnits.FractionalFootInches),thickness: new Length("0.213\"", LengthUnits.DecimalInches)),
            };
        }

        /// <summary>
        /// Protected; stores the lengths unchecked, so a null argument is kept as null.
        /// </summary>
        protected SquareWasherDimensions(Length boltSize, Length sideLength, Length thickness)
        {
            BoltSize = boltSize;
            SideLength = sideLength;
            Thickness = thickness;
        }

        public Length Thickness { get; protected set; }
        public Length BoltSize { get; protected set; }
        public Length SideLength { get; protected set; }

        /// <summary>
        /// The mepSize argument is compared directly with BoltSize.Value, so it is read as a bolt
        /// size in the unit Value uses, not converted from any other measure.
        /// </summary>
        public static SquareWasherDimensions GetDimensionsBySize(double mepSize)
        {
            foreach (var distance in _dimensions)
            {
                // Less-than-or-equal means an exact size picks its own row: a request equal to the
                // 1/2" bolt size returns the 1/2" row, not the 5/8" one.
                if (mepSize <= distance.BoltSize.Value)
                {
                    return distance;
                }
            }

            // Any request above 1 1/2" gets the 1 1/2" row rather than null.
            return _dimensions.Last();
        }
    }
}
