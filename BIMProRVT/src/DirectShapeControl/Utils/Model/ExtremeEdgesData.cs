/*
 * Holds the result of ExtremeEdgesHelper.TryGetExtremeEdgesScalars: the origin and in-plane
 * direction that were used, and the two outermost edge positions measured along that direction.
 */
using Autodesk.Revit.DB;

namespace DirectShapeControl.Utils.Model
{
    internal class ExtremeEdgesData
    {
        public XYZ PlaneOrigin { get; }
        public XYZ Direction { get; }
        /// <summary>
        /// Edge scalars are signed distances along Direction from PlaneOrigin. RadiusAtMinEdge and
        /// RadiusAtMaxEdge are the radii of the profiles that produced each edge.
        /// </summary>
        public double MinEdgeScalar { get; }
        public double MaxEdgeScalar { get; }
        public double RadiusAtMinEdge { get; }
        public double RadiusAtMaxEdge { get; }

        public ExtremeEdgesData(XYZ planeOrigin, XYZ direction, double minEdgeScalar, double maxEdgeScalar, double radiusAtMinEdge, double radiusAtMaxEdge)
        {
            PlaneOrigin = planeOrigin;
            Direction = direction;
            MinEdgeScalar = minEdgeScalar;
            MaxEdgeScalar = maxEdgeScalar;
            RadiusAtMinEdge = radiusAtMinEdge;
            RadiusAtMaxEdge = radiusAtMaxEdge;
        }
    }
}
