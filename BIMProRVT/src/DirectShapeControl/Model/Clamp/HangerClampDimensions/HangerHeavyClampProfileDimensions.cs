/*
 * Holds a table of five rows, each giving a maximum rod size with ZMax and B values, and picks the
 * row for a requested size. The static constructor fills the list before any static member runs,
 * even though GetDimensionsBySize is declared first. Lookup scans in listed order, which is
 * ascending by MaxRodSize, and returns the first row whose MaxRodSize is not below the request.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Units;

namespace DirectShapeControl.Model.Clamp.HangerClampDimensions
{
    class HangerHeavyClampProfileDimensions
    {
        private static readonly IEnumerable<HangerHeavyClampProfileDimensions> _dimensions;

        public Length MaxRodSize { get; protected set; }
        public Length ZMax { get; protected set; }
        public Length B { get; protected set; }


        /// <summary>
        /// mepSize must be in the unit of Length.Value. Two rows share a 1" MaxRodSize, and a
        /// request above 3/4" up to 1" gets the first of them. A request above 2" gets the last
        /// row, the 2" one, instead of an error.
        /// </summary>
        public static HangerHeavyClampProfileDimensions GetDimensionsBySize(double mepSize)
        {
            foreach (var dimension in _dimensions)
                if (mepSize <= dimension.MaxRodSize.Value)
                    return dimension;
            return _dimensions.Last();
        }

        public List<Length> RodTakeOutE = new List<Length>();

        /// <summary>
        /// Leaves RodTakeOutE as the empty list its initializer creates for each instance.
        /// </summary>
        protected HangerHeavyClampProfileDimensions(Length maxRodSize, Length zMax, Length b)
        {
            MaxRodSize = maxRodSize;
            ZMax = zMax;
            B = b;
        }

        static HangerHeavyClampProfileDimensions()
        {
            _dimensions = new List<HangerHeavyClampProfileDimensions>
            {
                new HangerHeavyClampProfileDimensions(new Length("3/4\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 154/256\"", LengthUnits.FractionalFootInches),
                    new Length("11/16\"", LengthUnits.FractionalFootInches)),
                new HangerHeavyClampProfileDimensions(new Length("1\"", LengthUnits.FractionalFootInches),
                    new Length("0' 0 154/256\"", LengthUnits.FractionalFootInches),
                    new Length("1\"", LengthUnits.FractionalFootInches)),
                new HangerHeavyClampProfileDimensions(new Length("1\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 8/256\"", LengthUnits.FractionalFootInches),
                    new Length("1\"", LengthUnits.FractionalFootInches)),
                new HangerHeavyClampProfileDimensions(new Length("1 1/2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 8/256\"", LengthUnits.FractionalFootInches),
                    new Length("1 1/4\"", LengthUnits.FractionalFootInches)),
                new HangerHeavyClampProfileDimensions(new Length("2\"", LengthUnits.FractionalFootInches),
                    new Length("0' 1 8/256\"", LengthUnits.FractionalFootInches),
                    new Length("2 2/4\"", LengthUnits.FractionalFootInches))
            };
        }
    }
}
