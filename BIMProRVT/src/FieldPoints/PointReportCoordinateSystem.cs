using System;
using System.Numerics;

namespace FieldPoints
{
    /// <summary>
    /// A named reporting frame: an origin and a rotation (in radians) about the vertical axis.
    /// Model points are reported relative to it.
    /// </summary>
    public abstract class PointReportCoordinateSystem
    {
        public string Name { get; }

        public Vector3 Location { get; }

        public double Rotation { get; }

        protected PointReportCoordinateSystem(string name, (Vector3 Location, double Rotation) transform)
        {
            Name = name;
            Location = transform.Location;
            Rotation = transform.Rotation;
        }

        /// <summary>
        /// Rotates the point by Rotation about the vertical axis and moves it by Location; Z is
        /// only moved.
        /// </summary>
        public Vector3 GetTransformedPoint(Vector3 input)
        {
            double x = input.X * Math.Cos(Rotation) - input.Y * Math.Sin(Rotation);
            double y = input.X * Math.Sin(Rotation) + input.Y * Math.Cos(Rotation);

            return new Vector3((float)x, (float)y, input.Z) + Location;
        }

        /// <summary>
        /// Reverses GetTransformedPoint.
        /// </summary>
        public Vector3 GetUnTransformedPoint(Vector3 input)
        {
            var moved = input - Location;
            double x = moved.X * Math.Cos(Rotation) + moved.Y * Math.Sin(Rotation);
            double y = -moved.X * Math.Sin(Rotation) + moved.Y * Math.Cos(Rotation);

            return new Vector3((float)x, (float)y, moved.Z);
        }

        public override string ToString() => Name;
    }
}
