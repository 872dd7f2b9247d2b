/*
 * Holds a coordinate frame made of an origin, three axis vectors and a scale. It converts the
 * frame to and from colon-separated text with five fields, writing and parsing the scale in
 * invariant culture.
 */
using System;

namespace Brimeto.Library.Data.Geometry
{
    public class Transform
    {
        public Transform(string transform)
        {
            // The text must split into exactly five fields: origin, X, Y, Z, then scale. Any other
            // count throws InvalidCastException, so Vector text containing ':' cannot be read
            // back.
            var parts = transform.Split(Seperator);
            if (parts == null || parts.Length != 5)
            {
                throw new InvalidCastException();
            }

            Origin = new Vector(parts[0]);
            VectorX = new Vector(parts[1]);
            VectorY = new Vector(parts[2]);
            VectorZ = new Vector(parts[3]);
            Scale = double.Parse(parts[4], System.Globalization.CultureInfo.InvariantCulture);
        }

        public Transform(Vector origin, Vector vectorX, Vector vectorY, Vector vectorZ)
        {
            Origin = origin;
            VectorX = vectorX;
            VectorY = vectorY;
            VectorZ = vectorZ;
            // A frame built without a scale is unscaled.
            Scale = 1.0f;
        }

        public Transform(Vector origin, Vector vectorX, Vector vectorY, Vector vectorZ, double scale) : this(origin, vectorX, vectorY, vectorZ)
        {
            Scale = scale;
        }

        public Vector Origin { get; set; }

        public Vector VectorX { get; set; }
        public Vector VectorY { get; set; }
        public Vector VectorZ { get; set; }

        public double Scale { get; set; }

        public override string ToString()
        {
            // The "R" format lets double.Parse restore the exact Scale value.
            return (Origin + Seperator.ToString() +
                    VectorX + Seperator.ToString() +
                    VectorY + Seperator.ToString() +
                    VectorZ + Seperator.ToString() +
                    Scale.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        private const char Seperator = ':';
    }
}
