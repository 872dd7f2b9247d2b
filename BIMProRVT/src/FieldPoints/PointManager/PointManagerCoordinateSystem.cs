using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using System;

namespace FieldPoints.PointManager
{
    /// <summary>
    /// A named coordinate system defined by a base point and an angle to north.
    /// </summary>
    public abstract class PointManagerCoordinateSystem
    {
        /// <summary>
        /// The name of the coordinate system.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The base point of the coordinate system.
        /// </summary>
        public Point BasePoint { get; private set; }

        /// <summary>
        /// The angle to north in radians.
        /// </summary>
        public double AngleToNorth { get; private set; }

        /// <summary>
        /// Creates the coordinate system from its name and transform.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="transform"></param>
        public PointManagerCoordinateSystem(string name, (Point basePoint, double angleToNorth) transform)
        {
            Name = name;
            BasePoint = transform.basePoint;
            AngleToNorth = transform.angleToNorth;
        }

        /// <summary>
        /// Rotates the point by the angle to north and moves it by the base point.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public Point GetTransformedPoint(Point input)
        {
            double angleRadians = AngleToNorth;
            // Rotates counter-clockwise by AngleToNorth. For example, (1,0) at π/2 becomes (0,1)
            // before the base point is added; Z is not rotated.
            double x = input.X * Math.Cos(angleRadians) - input.Y * Math.Sin(angleRadians);
            double y = input.X * Math.Sin(angleRadians) + input.Y * Math.Cos(angleRadians);

            return new Point(x, y, input.Z) + BasePoint;
        }

        /// <summary>
        /// Reverses the transform applied by <see cref="GetTransformedPoint"/>.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public Point GetUnTransformedPoint(Point input)
        {
            // Steps run in the reverse of GetTransformedPoint: subtract the base point first, then
            // rotate by the negative angle. Z is only shifted.
            var basePoint = input - BasePoint;
            double angleRadians = AngleToNorth;
            double x = basePoint.X * Math.Cos(angleRadians) + basePoint.Y * Math.Sin(angleRadians);
            double y = -basePoint.X * Math.Sin(angleRadians) + basePoint.Y * Math.Cos(angleRadians);
            return new Point(x, y, basePoint.Z);
        }

        /// <summary>
        /// Coordinate systems are equal when their names are equal.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var item = obj as PointManagerCoordinateSystem;

            // Only names are compared, so two systems with the same name but different base points
            // are equal.
            return item != null && string.Equals(Name, item.Name);
        }

        /// <summary>
        /// Gets the hash code of the name.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A null Name throws here, even though Equals tolerates it.
            return Name.GetHashCode();
        }

        /// <summary>
        /// Returns the name.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
