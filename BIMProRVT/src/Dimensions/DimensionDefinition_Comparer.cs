/*
 * Treats two definitions as equal when they have the same number of references and the same
 * Length, and when every reference of y, projected onto x's text line, lands within tolerance of
 * some projected reference of x. GetHashCode returns 0 for everything, so hashed collections put
 * every item in one bucket and decide by Equals alone.
 */
using Dimensions;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Maths.Units;


namespace Dimensions
{
    internal class DimensionDefinition_Comparer : IEqualityComparer<DimensionDefinition>
    {
        internal Length ReferencePointEqualityTolerance { get; set; }

        public DimensionDefinition_Comparer(Length referencePointEqualityTolerance = null)
        {
            // With no argument, the tolerance is one thirty-second of an inch, read in decimal
            // feet.
            this.ReferencePointEqualityTolerance = referencePointEqualityTolerance ?? Length.OneThirtySecondInch;
        }


        double tolerance => ReferencePointEqualityTolerance[LengthUnits.DecimalFeet];

        public int GetHashCode(DimensionDefinition obj)
        {
            return 0;
        }

        public bool Equals(DimensionDefinition x, DimensionDefinition y)
        {
            // Length is compared exactly as a float. Any difference at all rules out equality
            // before the tolerance check is reached.
            if (x.LeftToRightReferences.Count != y.LeftToRightReferences.Count || x.Length != y.Length)
            {
                return false;
            }


            var _projectionLine = x.TextLine;

            var _projectedCoords_X = (from p in x.LeftToRightReferences
                                      select p.Coord.ProjectOnto(_projectionLine)).ToList();

            return (from p in y.LeftToRightReferences
                          select p.Coord.ProjectOnto(_projectionLine)).
                          All(p => _projectedCoords_X.Any(pcx => pcx.IsAlmostEqualTo_Point(p, tolerance)));
        }

    }
}
