using Newtonsoft.Json;
using System;
using System.Linq;

namespace SydeNor.MepSystems.Geometry
{
    /// <summary>
    /// Two-point line segment
    /// </summary>
    [Serializable]
    public class LineSegment
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        public LineSegment() { }

        public LineSegment(Point startPoint, Point endPoint)
        {
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
        }

        /// <summary>
        /// Length calculation (distance between the two points)
        /// </summary>
        public double Length
        {
            get
            {
                // Euclidean distance between the points, for example from (0,0,0) to (3,4,0) gives
                // 5.
                return (this.EndPoint - this.StartPoint).Length;
            }
        }

        /// <summary>
        /// Distance from a point to the line through the two points
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public double GetPerpendicularDistance(Point point)
        {
            // find feet of perpendicular where P=this.StartPoint, V=this.EndPoint, Q is our point
            if (Length == 0) return (this.StartPoint - point).Length;
            // u is the projection parameter of the point onto the line. Values outside 0 to 1 are
            // not clamped, so this is the distance to the infinite line rather than to the
            // segment. For example, a segment from (0,0,0) to (10,0,0) and a point at (20,3,0)
            // give u = 2 and a distance of 3.
            double u = ((point.X - this.StartPoint.X) * (this.EndPoint.X - this.StartPoint.X) +
                (point.Y - this.StartPoint.Y) * (this.EndPoint.Y - this.StartPoint.Y) +
                (point.Z - this.StartPoint.Z) * (this.EndPoint.Z - this.StartPoint.Z)) /
                (this.Length * this.Length);
            Point pointTowardsLine = new Point()
            {
                X = this.StartPoint.X + u * (this.EndPoint.X - this.StartPoint.X),
                Y = this.StartPoint.Y + u * (this.EndPoint.Y - this.StartPoint.Y),
                Z = this.StartPoint.Z + u * (this.EndPoint.Z - this.StartPoint.Z),
            };
            return (point - pointTowardsLine).Length;
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}", this.StartPoint, this.EndPoint);
        }
    }

}
