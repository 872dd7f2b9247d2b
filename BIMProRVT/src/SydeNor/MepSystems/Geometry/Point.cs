using System;

namespace SydeNor.MepSystems.Geometry
{
    /// <summary>
    /// Three-coordinate point, also used as the vector between two points
    /// </summary>
    [Serializable]
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Point() { }

        public Point(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// Distance from the origin, so for the difference of two points it is the distance
        /// between them
        /// </summary>
        public double Length
        {
            get
            {
                return Math.Sqrt(this.X * this.X + this.Y * this.Y + this.Z * this.Z);
            }
        }

        public double DistanceTo(Point point)
        {
            return (this - point).Length;
        }

        public static Point operator -(Point point, Point other)
        {
            return new Point(point.X - other.X, point.Y - other.Y, point.Z - other.Z);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", this.X, this.Y, this.Z);
        }
    }
}
