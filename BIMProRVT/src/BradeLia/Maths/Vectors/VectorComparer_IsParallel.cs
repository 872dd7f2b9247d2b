/*
 * Compares Vector3 values by direction only, deferring to LogicalFunctions.IsParallelTo with the
 * tolerance below.
 */
using System.Collections.Generic;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    class VectorComparer_IsParallel : IEqualityComparer<Vector3>
    {
        public bool Equals(Vector3 x, Vector3 y)
        {
            //0.1 degrees in radians
            return LogicalFunctions.IsParallelTo(x, y, 0.0017453292519943296);
        }

        public int GetHashCode( Vector3 obj)
        {
            // A constant hash sends every comparison through Equals, since a tolerance test cannot
            // give near-parallel vectors matching hashes.
            return 0;
        }
    }
}
