using System;

using Autodesk.Revit.DB;
using SydeNor.MepSystems.Geometry;
using Point = SydeNor.MepSystems.Geometry.Point;

namespace MelleVik.MepSystems {
    public static class XYZExtensions_Deprecated {
        /// <summary>
        /// Returns true if this and the argument passed represent parallel unit vectors.
        /// </summary>
        /// <param name="sourceVector"></param>
        /// <param name="vector">Unit vector to check against.</param>
        /// <param name="tolerance"></param>
        /// <returns>Returns true if this and the argument passed represent parallel unit vectors.</returns>
        public static bool IsParallelTo(this XYZ sourceVector, XYZ vector, double tolerance)
        {
            // Both vectors are normalized first, so any nonzero lengths can be compared, not only
            // unit vectors.
            var vectorNormalized = sourceVector.Normalize();
            var otherVectorNormalized = vector.Normalize();

            // Opposite directions count as parallel, so the negated vector is checked as well.
            return vectorNormalized.IsAlmostEqualTo(otherVectorNormalized, tolerance) ||
                vectorNormalized.IsAlmostEqualTo(-otherVectorNormalized, tolerance);
        }

        /// <summary>
        /// Returns true if this and the argument passed represent perpendicular unit vectors.
        /// </summary>
        /// <param name="sourceVector"></param>
        /// <param name="vector">Unit vector to check against.</param>
        /// <param name="tolerance"></param>
        /// <returns>Returns true if this and the argument passed represent perpendicular unit vectors.</returns>
        public static bool IsPerpendicularTo(this XYZ sourceVector, XYZ vector, double tolerance)
        {
            // The raw dot product is compared with the tolerance and the inputs are not
            // normalized, so the check matches its summary only for unit vectors.
            return Math.Abs(sourceVector.DotProduct(vector)) < tolerance;


        }

        /// <summary>
        /// Returns a vector that is perpendicular to the calling vector in respect to the given plane normal.
        /// </summary>
        /// <param name="sourceVector"></param>
        /// <param name="planeNormal">Normal of plane that is perpendicular to calling vector and will contain the perpendicular vector returned.</param>
        /// <returns>Returns a vector that is perpendicular to the calling vector in respect to the given plane normal.</returns>
        public static XYZ PerpVector(this XYZ sourceVector, XYZ planeNormal)
        {
            // The result has the length of the cross product and is not normalized; for unit
            // inputs at right angles its length is 1.
            return sourceVector.CrossProduct(planeNormal);
        }

        public static Point ToPoint(this XYZ point) {
            return new Point(point.X, point.Y, point.Z);
        }
    }
}
