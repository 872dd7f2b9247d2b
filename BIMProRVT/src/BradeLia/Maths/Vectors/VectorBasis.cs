/*
 * Holds three basis vectors in a list in X, Y, Z order together with an Origin, exposed both as
 * properties and through IVectorBasis. When built from one direction, that direction is rounded,
 * normalised and stored as X. Y and Z then come from the PlaneFunctions outward and upward
 * directions of a plane whose normal is that direction. OutwardDirection and UpwardDirection are
 * recomputed from X on every read, and GetRotationAngles derives three angles from X, Y and Z.
 */
using BradeLia.Maths.Geometry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    /// <summary>
    /// VectorBasis holds basis vector, outward direction and upward direction values.
    /// </summary>
    [Serializable]
    public class VectorBasis : IVectorBasis
    {
        /// <summary>
        /// Collection of basis vectors.
        /// </summary>
        public IEnumerable<Vector3> BasisVectors => _bases.AsEnumerable(); // no vector should be changed hence no ref

        /// <summary>
        /// Value of Basis 1
        /// </summary>
        [JsonProperty("Basis1")]
        public Vector3 X => _bases[0];

        /// <summary>
        /// Value of Basis 2
        /// </summary>
        [JsonProperty("Basis2")]
        public Vector3 Y => _bases[1];

        /// <summary>
        /// Value of Basis 3
        /// </summary>
        [JsonProperty("Basis3")]
        public Vector3 Z => _bases[2];

        /// <summary>
        /// Value of Outward Direction get the value from getOutwardDirection()
        /// </summary>
        public virtual Vector3 OutwardDirection => getOutwardDirection();

        /// <summary>
        /// Value of Upward Direction get the value from getUpwardDirection()
        /// </summary>
        public virtual Vector3 UpwardDirection => getUpwardDirection();

        /// <summary>
        /// Original Coordinates
        /// </summary>
        public Vector3 Origin { get; set; }

        /// <summary>
        /// For Object Converter
        /// </summary>
        Vector3 IVectorBasis.Basis1 => X;

        /// <summary>
        /// For Object Converter
        /// </summary>
        Vector3 IVectorBasis.Basis2 => Y;

        /// <summary>
        /// For Object Converter
        /// </summary>
        Vector3 IVectorBasis.Basis3 => Z;

        /// <summary>
        /// List holding basis vectors
        /// </summary>
        protected List<Vector3> _bases = new List<Vector3>();

        /// <summary>
        /// Default Constructor
        /// </summary>
        protected VectorBasis() { }

        /// <summary>
        /// Overridden Constructor.
        /// </summary>
        public VectorBasis(Vector3 xDirection, Vector3 yDirection, Vector3 zDirection)
        {
            // The order of Add fixes which property returns which vector, first X, then Y, then Z;
            // the vectors are stored exactly as given, without normalising.
            _bases.Add(xDirection);
            _bases.Add(yDirection);
            _bases.Add(zDirection);
        }

        /// <summary>
        /// Overridden Constructor.
        /// </summary>
        internal VectorBasis(GroupingLine line) : this(line.Direction)
        {
            // This runs after the chained constructor, so the line's origin replaces the
            // Vector3.Zero it set.
            Origin = line.Origin;
        }

        /// <summary>
        /// Overridden Constructor.
        /// </summary>
        internal VectorBasis(Vector3 xDirection, Vector3? origin = default)
        {
            Origin = origin ?? Vector3.Zero;
            // Each component is rounded to the nearest multiple of precision before normalising,
            // so nearly equal inputs give identical bases; 0.70710678 becomes 0.7071.
            var precision = 0.0001f;
            var quantisedXDirection = new Vector3(
                Convert.ToSingle(Math.Round(xDirection.X / precision)) * precision,
                Convert.ToSingle(Math.Round(xDirection.Y / precision)) * precision,
                Convert.ToSingle(Math.Round(xDirection.Z / precision)) * precision);
            _bases.Add(quantisedXDirection.Normalize());
            // The plane's normal is the quantised direction before normalising, so Y and Z depend
            // on X only through that rounded direction.
            var representingPlane = PlaneFunctions.CreatePlane_ByNormalAndOrigin(quantisedXDirection, Vector3.Zero);
            _bases.Add(PlaneFunctions.GetOutwardDirection(representingPlane));
            _bases.Add(PlaneFunctions.GetUpwardDirection(representingPlane));
        }

        /// <summary>
        /// Get Rotation Angles
        /// </summary>
        public Vector3 GetRotationAngles()
        {
            // The first angle is X's heading in the XY plane, the second is minus the arcsine of
            // X.Z, and the third comes from Y.Z and Z.Z; they are returned third first, so X =
            // (0,1,0) gives a Z component of pi/2 and a Y component of 0.
            var firstAngle = (float)Math.Atan2(X.Y, X.X);
            var secondAngle = (float)-Math.Asin(X.Z);
            var thirdAngle = (float)Math.Atan2(Y.Z, Z.Z);
            return new Vector3(thirdAngle, secondAngle, firstAngle);
        }

        /// <summary>
        /// Get Outward Direction
        /// </summary>
        protected Vector3 getOutwardDirection()
        {
            // This repeats the PlaneFunctions.GetOutwardDirection construction with X as the
            // normal, and an X parallel to Z falls back to UnitY.
            var outwardDirection = Vector3.UnitZ.Negate().CrossProduct(X);
            outwardDirection = outwardDirection.IsAlmostEqualTo_Point(Vector3.Zero) ? Vector3.UnitY : outwardDirection;
            return outwardDirection;
        }

        /// <summary>
        /// Get Upward Direction
        /// </summary>
        protected Vector3 getUpwardDirection()
        {
            // It reads the virtual OutwardDirection, so a subclass that overrides that property
            // also changes the upward direction.
            var upwardDirection = OutwardDirection.CrossProduct(X);
            return Vector3.UnitZ.GetNearestParallelDirection(upwardDirection);
        }
    }
}
