/*
 * Holds a fixed table of two dimension rows keyed by rod diameter and picks one for a requested
 * size. The static constructor builds the rows once, before any static member is used, so
 * GetDimensionsBySize always scans a filled list. Lookup returns the first row, in listed order,
 * whose rod diameter is not below the request, and falls back to the largest row otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Clamp.HangerClampDimensions
{
    class HangerClampProfile_1Dimensions
    {
        /// <summary>
        /// Listed in ascending rod diameter. GetDimensionsBySize scans it unsorted, so it depends
        /// on this order to return the smallest row that fits.
        /// </summary>
        private static readonly IEnumerable<HangerClampProfile_1Dimensions> _dimensions;

        public Length RodDiameter { get; protected set; }
        public Length C { get; protected set; }
        public Length D { get; protected set; }
        public Length E { get; protected set; }
        public Length F { get; protected set; }
        public Length G { get; protected set; }
        public Length H { get; protected set; }
        public Length ScrewSize { get; protected set; }

        static HangerClampProfile_1Dimensions()
        {
            // ROD Dia. ,   C  ,      D,       E,      F,       G,         H,      3/8"
            _dimensions = new List<HangerClampProfile_1Dimensions>
            {
                new HangerClampProfile_1Dimensions(new Length("3/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 5/16\"", LengthUnits.FractionalFootInches),
                    new Length("1 9/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 9/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 13/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("3/8\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   C  ,      D,       E,      F,       G,         H,      1/2"
                new HangerClampProfile_1Dimensions(new Length("1/2\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 13/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("1 1/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 7/16\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 22/32\"", LengthUnits.FractionalFootInches),
                    new Length("1/2\"", LengthUnits.FractionalFootInches))
            };
        }

        /// <summary>
        /// Protected, so rows come only from the table built here or from a derived type.
        /// </summary>
        protected HangerClampProfile_1Dimensions(Length rodDiameter, Length c, Length d, Length e, Length f, Length g,
            Length h, Length screwSize)
        {
            RodDiameter = rodDiameter;
            C = c;
            D = d;
            E = e;
            F = f;
            G = g;
            H = h;
            ScrewSize = screwSize;
        }

        /// <summary>
        /// Compares mepSize with RodDiameter.Value, so the caller must pass a number in the same
        /// unit as Length.Value. A size up to the 3/8" row's value gets that row, and a size above
        /// it up to the 1/2" row's value gets the 1/2" row. Anything larger also gets the 1/2" row
        /// from the fallback rather than an error.
        /// </summary>
        public static HangerClampProfile_1Dimensions GetDimensionsBySize(double mepSize)
        {
            foreach (var dimension in _dimensions)
                if (mepSize <= dimension.RodDiameter.Value)
                    return dimension;
            return _dimensions.Last();
        }
    }
}
