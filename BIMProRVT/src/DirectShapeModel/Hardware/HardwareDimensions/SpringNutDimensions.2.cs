/*
 * Lists spring-nut sizes by bolt size and returns the row for a requested bolt size. Each table
 * row supplies only a bolt size and a thickness. Width and length therefore come from the
 * constructor's defaults and are the same for every row.
 */
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeModel.Hardware.HardwareDimensions
{
    class SpringNutDimensions
    {
        /// <summary>
        /// Ascends by bolt size from 1/4" to 7/8", and the lookup relies on that order.
        /// </summary>
        private static readonly IEnumerable<SpringNutDimensions> _dimensions;

        public Length BoltSize { get; private set; }
        public Length Length { get; private set; }
        public Length Width { get; private set; }
        public Length Thickness { get; private set; }

        static SpringNutDimensions()
        {
            _dimensions = new List<SpringNutDimensions>()
            {
                new SpringNutDimensions(boltSize: new Length("1/4\"", LengthUnits.FractionalFootInches),
                                        thickness: new Length("1/4\"", LengthUnits.FractionalFootInches)),
                new SpringNutDimensions(boltSize: new Length("5/16\"", LengthUnits.FractionalFootInches),
                                        thickness: new Length("3/8\"", LengthUnits.FractionalFootInches)),
                new SpringNutDimensions(boltSize: new Length("3/8\"", LengthUnits.FractionalFootInches),
                                        thickness: new Length("3/8\"", LengthUnits.FractionalFootInches)),
                new SpringNutDimensions(boltSize: new Length("1/2\"", LengthUnits.FractionalFootInches),
                                        thickness: new Length("1/2\"", LengthUnits.FractionalFootInches)),
                new SpringNutDimensions(boltSize: new Length("5/8\"", LengthUnits.FractionalFootInches),
                                        thickness: new Length("7/16\"", LengthUnits.FractionalFootInches)),
                new SpringNutDimensions(boltSize: new Length("3/4\"", LengthUnits.FractionalFootInches),
                                        thickness: new Length("1/2\"", LengthUnits.FractionalFootInches)),
                new SpringNutDimensions(boltSize: new Length("7/8\"", LengthUnits.FractionalFootInches),
                                        thickness: new Length("1/2\"", LengthUnits.FractionalFootInches))
            };
        }

        /// <summary>
        /// Guards boltSize and thickness through ThrowIfNull before storing them. Width and length
        /// are optional and are replaced by derived values when null.
        /// </summary>
        protected SpringNutDimensions(Length boltSize, Length thickness, Length width = null, Length length = null)
        {
            boltSize.ThrowIfNull(nameof(boltSize));
            thickness.ThrowIfNull(nameof(thickness));

            BoltSize = boltSize;
            Thickness = thickness;
            // Twice TIER_MATERIAL_THICKNESS is subtracted from the fixed literal, and the
            // difference is wrapped as a DecimalFeet length, so the constant is used as a number
            // in feet.
            Width = width ?? new Length(0.13541666666666666d - (DirectShapeControl.Static.Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS * 2d), LengthUnits.DecimalFeet);
            // Without an explicit length, it is half the width just computed, so it depends on
            // statement order: Width must be set first.
            Length = length ?? Width / 2d;
        }

        /// <summary>
        /// Returns the first row whose bolt size is at least the request, or the 7/8" row when the
        /// request is larger than all of them.
        /// </summary>
        public static SpringNutDimensions GetDimensionsBySize(double boltSize) =>
            _dimensions.FirstOrDefault(x => boltSize <= x.BoltSize.Value) ?? _dimensions.Last();
    }
}
