using System;
using System.Globalization;

namespace Brimeto.Library.Data.Geometry
{
    public class Vector
    {
        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector(string vector)
        {
            // The text holds X, Y and Z joined by ','; it never contains the ':' that Transform
            // uses between its vectors.
            var parts = vector.Split(Seperator);
            if (parts.Length != 3)
            {
                throw new InvalidCastException();
            }

            X = double.Parse(parts[0], CultureInfo.InvariantCulture);
            Y = double.Parse(parts[1], CultureInfo.InvariantCulture);
            Z = double.Parse(parts[2], CultureInfo.InvariantCulture);
        }

        public static Vector Zero => new Vector(0, 0, 0);
        public static Vector XAxis => new Vector(1, 0, 0);
        public static Vector YAxis => new Vector(0, 1, 0);
        public static Vector ZAxis => new Vector(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public override string ToString()
        {
            // "R" and the invariant culture give text that parses back to the same doubles.
            return X.ToString("R", CultureInfo.InvariantCulture) + Seperator +
                   Y.ToString("R", CultureInfo.InvariantCulture) + Seperator +
                   Z.ToString("R", CultureInfo.InvariantCulture);
        }

        private const char Seperator = ',';
    }
}
