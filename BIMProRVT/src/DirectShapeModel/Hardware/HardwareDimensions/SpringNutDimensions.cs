/*
 * Looks up spring nut dimensions by bolt size from a fixed table of seven bolt sizes and
 * thicknesses. Width and length are not listed per row; the constructor derives them, so every
 * table entry shares the same width and length.
 */
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Static.Constants;
using static BradeLia.Net.Extensions.System_Classes.ValidationExtensions;

namespace DirectShapeModel.Hardware.HardwareDimensions
{
    internal class SpringNutDimensions
    {
        #region Public Properties

        public Length BoltSize { get; private set; }
        public Length Length { get; private set; }
        public Length Width { get; private set; }
        public Length Thickness { get; private set; }

        #endregion

        #region Private properties
        /// <summary>
        /// Rows must stay in ascending bolt size order, because GetDimensionsBySize takes the first
        /// row that is large enough.
        /// </summary>
        private static readonly IEnumerable<SpringNutDimensions> _dimensions = new List<SpringNutDimensions>
        {
            //    BoltSize  Thickness
            new SpringNutDimensions(new Length(@"1/4""", LengthUnits.FractionalFootInches), new Length(@"1/4""", LengthUnits.FractionalFootInches)),
            new SpringNutDimensions(new Length(@"5/16""", LengthUnits.FractionalFootInches), new Length(@"3/8""", LengthUnits.FractionalFootInches)),
            new SpringNutDimensions(new Length(@"3/8""", LengthUnits.FractionalFootInches), new Length(@"3/8""", LengthUnits.FractionalFootInches)),
            new SpringNutDimensions(new Length(@"1/2""", LengthUnits.FractionalFootInches), new Length(@"1/2""", LengthUnits.FractionalFootInches)),
            new SpringNutDimensions(new Length(@"5/8""", LengthUnits.FractionalFootInches), new Length(@"7/16""", LengthUnits.FractionalFootInches)),
            new SpringNutDimensions(new Length(@"3/4""", LengthUnits.FractionalFootInches), new Length(@"1/2""", LengthUnits.FractionalFootInches)),
            new SpringNutDimensions(new Length(@"7/8""", LengthUnits.FractionalFootInches), new Length(@"1/2""", LengthUnits.FractionalFootInches))
        };
        #endregion
        #region Ctors
        protected SpringNutDimensions(Length boltSize, Length thickness, Length width = null, Length length = null)
        {
            // Null bolt size or thickness throws; width and length are optional.
            boltSize.ThrowIfNull(nameof(boltSize));
            thickness.ThrowIfNull(nameof(thickness));
            BoltSize = boltSize;
            Thickness = thickness;
            // The default width is the fixed depth value minus twice the tier material thickness,
            // in decimal feet. The default length is half that width.
            Width = width ?? new Length(0.13541666666666666 - Geometry.Trapeze.TIER_MATERIAL_THICKNESS * 2, LengthUnits.DecimalFeet);
            Length = length ?? Width / 2.0;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the first row whose BoltSize.Value is at least boltSize, so a value between the
        /// 3/8 and 1/2 rows gets the 1/2 row. Anything above the 7/8 row falls back to that last
        /// row. The boltSize argument is compared directly with Length.Value, with no unit
        /// conversion.
        /// </summary>
        public static SpringNutDimensions GetDimensionsBySize(double boltSize) => 
            _dimensions.FirstOrDefault(x => boltSize <= x.BoltSize.Value) ?? _dimensions.Last();

        #endregion
    }
}
