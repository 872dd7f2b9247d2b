/*
 * Treats two XYZ points as equal when their AsVector3(9) forms lie within Tolerance; GetHashCode
 * returns 0 for every point, so hashed collections fall back to Equals for all comparisons.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Vectors;
using System.Collections.Generic;

namespace BradeLia.Revit.VectorMath
{
    internal class XyzAlmostEqualComparer : IEqualityComparer<XYZ>
    {
        internal double Tolerance { get; set; }

        public XyzAlmostEqualComparer(double tolerance = 0.0026041666666666665)
        {
            this.Tolerance = tolerance;
        }

        public bool Equals(XYZ x, XYZ y)
        {
            return LogicalFunctions.IsAlmostEqualTo_Point(x.AsVector3(9), y.AsVector3(9), this.Tolerance);
        }

        public int GetHashCode(XYZ obj)
        {
            return 0;
        }
    }
}
