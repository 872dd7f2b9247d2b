/*
 * Holds a table of five dimension rows keyed by rod diameter and picks the row for a requested rod
 * size. The static constructor fills the list once before first use. The rows are not listed in
 * size order, and two of them share the 3/4" diameter. GetDimensionsBySize sorts by diameter on
 * each call and returns the smallest row whose diameter covers the request, falling back to the
 * last listed row. Every row uses a 3/8" screw size.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Clamp.HangerClampDimensions
{
    class HangerClampProfile_2Dimensions
    {
        /// <summary>
        /// Declaration order is 5/8", 3/4", 1/4", 1/2", 3/4", so any scan must sort first rather
        /// than trust list order.
        /// </summary>
        private static readonly IEnumerable<HangerClampProfile_2Dimensions> _dimensions;

        public Length RodDiameter { get; protected set; }
        
        public Length B { get; protected set; }
        public Length C { get; protected set; }
        public Length D { get; protected set; }
        public Length E { get; protected set; }
        public Length F { get; protected set; }
        public Length ScrewSize { get; protected set; }

        static HangerClampProfile_2Dimensions()
        {
            _dimensions = new List<HangerClampProfile_2Dimensions>
            {
                // ROD Dia. ,   B  ,      C,        D,       E,       F,        
                new HangerClampProfile_2Dimensions(new Length("0' 0 5/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("2 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 1/4\"", LengthUnits.FractionalFootInches),
                    new Length("1\"", LengthUnits.FractionalFootInches),
                    // 3/8" Screw
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   B  ,      C,        D,       E,       F,       
                new HangerClampProfile_2Dimensions(new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("2 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/16\"", LengthUnits.FractionalFootInches),
                    // 3/8" Screw
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   B  ,     C,        D,        E,          F,        
                new HangerClampProfile_2Dimensions(new Length("1/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("2 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/16\"", LengthUnits.FractionalFootInches),
                    // 3/8" Screw
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   B  ,     C,        D,        E,           F,        
                new HangerClampProfile_2Dimensions(new Length("1/2\"", LengthUnits.FractionalFootInches),
                    new Length("1 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("2 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/16\"", LengthUnits.FractionalFootInches),
                    // 3/8" Screw
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches)),
                // ROD Dia. ,   B  ,     C,        D,        E,             F,        
                new HangerClampProfile_2Dimensions(new Length("3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 7/8\"", LengthUnits.FractionalFootInches),
                    new Length("2 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 3/4\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/8\"", LengthUnits.FractionalFootInches),
                    new Length("1 3/16\"", LengthUnits.FractionalFootInches),
                    // 3/8" Screw
                    new Length("0' 0 3/8\"", LengthUnits.FractionalFootInches))
            };
        }

        /// <summary>
        /// Protected, so rows are created only by the static table here or by a derived type. Each
        /// argument lands in the property of the same letter.
        /// </summary>
        protected HangerClampProfile_2Dimensions(Length rodDiameter, Length b, Length c, Length d, Length e, Length f,
            Length screwSize)
        {
            RodDiameter = rodDiameter;
            B = b;
            C = c;
            D = d;
            E = e;
            F = f;
            ScrewSize = screwSize;
        }

        /// <summary>
        /// rodDiameter is compared with RodDiameter.Value, so it has to be in the same unit as that
        /// value.
        /// </summary>
        public static HangerClampProfile_2Dimensions GetDimensionsBySize(double rodDiameter)
        {
            // OrderBy is stable, so the sorted scan visits 1/4", 1/2", 5/8", then the two 3/4"
            // rows in their listed order, and a 3/4" request returns the first of those. Example:
            // a request between the 1/2" and 5/8" values skips the first two rows and returns the
            // 5/8" row. Without the sort, a 1/4" request would stop at the 5/8" row, which is
            // listed first.
            foreach (var dimension in _dimensions.OrderBy(d => d.RodDiameter.Value))
                if (rodDiameter <= dimension.RodDiameter.Value)
                    return dimension;
            // Reached only when the request exceeds every diameter. It takes the last row in
            // declaration order, not sorted order, which here is the final 3/4" row and also the
            // largest diameter.
            return _dimensions.Last();
        }
    }
}
