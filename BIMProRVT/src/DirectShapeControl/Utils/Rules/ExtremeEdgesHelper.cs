/*
 * Finds the two outermost edges of a set of circular MEP profiles along one direction lying in the
 * plane perpendicular to planeNormal. Each profile's center is projected onto that direction,
 * measured from the first profile's center, and then shifted by the profile's radius on either
 * side. The call returns false and a null result for empty input, a null normal or a degenerate
 * direction.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Utils.Model;
using BradeLia.Maths;
using System;
using System.Collections.Generic;

namespace DirectShapeControl.Utils.Rules
{
    internal static class ExtremeEdgesHelper
    {
        public static bool TryGetExtremeEdgesScalars(List<MepProfile> mepProfiles, XYZ planeNormal, out ExtremeEdgesData result)
        {
            result = null;

            if (mepProfiles == null || mepProfiles.Count == 0)
            {
                return false;
            }

            if (planeNormal == null)
            {
                return false;
            }

            var normal = planeNormal.Normalize();
            var planeOrigin = mepProfiles[0].Center;

            // Any helper axis that is not near the normal gives a non-zero cross product. Z is
            // used unless the normal is close to vertical (|Z| of at least 0.9), in which case X
            // is used. For example, normal (0,0,1) picks X, and (0,0,1)×(1,0,0) gives direction
            // (0,1,0).
            var tempVector = Math.Abs(normal.Z) < 0.9 ? new XYZ(0, 0, 1) : new XYZ(1, 0, 0);

            var uVector = normal.CrossProduct(tempVector);
            var uLength = uVector.GetLength();

            // A near-zero cross product means no in-plane direction can be derived, so the call
            // fails.
            if (ScalarMath.IsAlmostEqualTo(uLength, 0, 1e-06))
            {
                return false;
            }

            var direction = uVector.Divide(uLength);

            var minEdgeScalar = double.PositiveInfinity;
            var maxEdgeScalar = double.NegativeInfinity;
            var radiusAtMinEdge = 0.0;
            var radiusAtMaxEdge = 0.0;

            // A single profile is its own origin, so its scalar is 0 and its edges are at minus
            // and plus its radius.
            if (mepProfiles.Count == 1)
            {
                var mep = mepProfiles[0];
                var mepScalar = (mep.Center - planeOrigin).DotProduct(direction);

                var minEdge = mepScalar - mep.Radius;
                var maxEdge = mepScalar + mep.Radius;

                result = new ExtremeEdgesData(planeOrigin, direction, minEdge, maxEdge, mep.Radius, mep.Radius);

                return true;
            }

            // Example along Y: centers at 0 (radius 0.25) and 2 (radius 0.5) give a minimum edge
            // of -0.25 with radius 0.25 and a maximum edge of 2.5 with radius 0.5. The comparisons
            // are strict, so on ties the earlier profile keeps the edge.
            foreach (var mep in mepProfiles)
            {
                var mepCenter = mep.Center;
                var sectionRadius = mep.Radius;
                var mepScalar = (mepCenter - planeOrigin).DotProduct(direction);

                var mepMinEdgeScalar = mepScalar - sectionRadius;
                var mepMaxEdgeScalar = mepScalar + sectionRadius;

                if (mepMinEdgeScalar < minEdgeScalar)
                {
                    minEdgeScalar = mepMinEdgeScalar;
                    radiusAtMinEdge = sectionRadius;
                }
                if (mepMaxEdgeScalar > maxEdgeScalar)
                {
                    maxEdgeScalar = mepMaxEdgeScalar;
                    radiusAtMaxEdge = sectionRadius;
                }
            }

            // The edges stay infinite only if no profile updated them, for example when the
            // coordinates are NaN and every comparison is false.
            if (double.IsInfinity(minEdgeScalar) || double.IsInfinity(maxEdgeScalar))
            {
                return false;
            }

            result = new ExtremeEdgesData(planeOrigin, direction, minEdgeScalar, maxEdgeScalar, radiusAtMinEdge, radiusAtMaxEdge);

            return true;
        }
    }
}
