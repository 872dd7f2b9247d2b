using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Data
{
    /// <summary>
    /// The outcome of intersecting two curves: how they compare and where they meet.
    /// </summary>
    internal class CurveIntersectionResult
    {
        public CurveIntersectionResult(SetComparisonResult result, List<XYZ> interesectionPoints)
        {
            Result = result;
            InteresectionPoints = interesectionPoints ?? new List<XYZ>();
        }

        public SetComparisonResult Result { get; }

        public List<XYZ> InteresectionPoints { get; }

        /// <summary>
        /// True when the curves cross at a point; parallel, coincident or disjoint curves give false.
        /// </summary>
        public bool IsValid()
        {
            return Result == SetComparisonResult.Overlap && InteresectionPoints.Any();
        }
    }
}
