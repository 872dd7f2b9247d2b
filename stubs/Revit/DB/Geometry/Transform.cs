// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>An affine transform: a point p maps to Origin + p.X * BasisX + p.Y * BasisY + p.Z * BasisZ.</summary>
    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; internal set; }
        public XYZ BasisY { get; internal set; }
        public XYZ BasisZ { get; internal set; }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public bool IsIdentity =>
            Origin.IsAlmostEqualTo(XYZ.Zero) && BasisX.IsAlmostEqualTo(XYZ.BasisX) &&
            BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        internal double Determinant => BasisX.DotProduct(BasisY.CrossProduct(BasisZ));

        /// <summary>The scale of a uniformly scaled transform: the length of its X axis.</summary>
        public double Scale => BasisX.GetLength();

        public static Transform CreateTranslation(XYZ vector) =>
            new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        /// <summary>Rotation by <paramref name="angle"/> (radians, right hand) about an axis through the origin.</summary>
        public static Transform CreateRotation(XYZ axis, double angle) =>
            CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            // Rodrigues: v' = v cos + (k x v) sin + k (k . v)(1 - cos)
            XYZ Rotate(XYZ v) => v.Multiply(cos).Add(k.CrossProduct(v).Multiply(sin)).Add(k.Multiply(k.DotProduct(v) * (1 - cos)));
            XYZ basisX = Rotate(XYZ.BasisX);
            XYZ basisY = Rotate(XYZ.BasisY);
            XYZ basisZ = Rotate(XYZ.BasisZ);
            // The point origin stays where it is.
            XYZ translation = origin.Subtract(Rotate(origin));
            return new Transform(translation, basisX, basisY, basisZ);
        }

        /// <summary>Mirror in a plane.</summary>
        public static Transform CreateReflection(Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            XYZ Reflect(XYZ v) => v.Subtract(n.Multiply(2 * n.DotProduct(v)));
            XYZ translation = n.Multiply(2 * n.DotProduct(plane.Origin));
            return new Transform(translation, Reflect(XYZ.BasisX), Reflect(XYZ.BasisY), Reflect(XYZ.BasisZ));
        }

        public XYZ OfPoint(XYZ point) => Origin.Add(OfVector(point));

        public XYZ OfVector(XYZ vector) =>
            BasisX.Multiply(vector.X).Add(BasisY.Multiply(vector.Y)).Add(BasisZ.Multiply(vector.Z));

        /// <summary>This transform applied after <paramref name="right"/>.</summary>
        public Transform Multiply(Transform right) =>
            new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        /// <summary>The same origin, with each basis vector multiplied by the scale.</summary>
        public Transform ScaleBasis(double scale) =>
            new Transform(Origin, BasisX.Multiply(scale), BasisY.Multiply(scale), BasisZ.Multiply(scale));

        public Transform Inverse
        {
            get
            {
                double det = Determinant;
                // Rows of the inverse of the 3x3 basis matrix are the cross products of its columns over the determinant.
                XYZ r0 = BasisY.CrossProduct(BasisZ).Divide(det);
                XYZ r1 = BasisZ.CrossProduct(BasisX).Divide(det);
                XYZ r2 = BasisX.CrossProduct(BasisY).Divide(det);
                XYZ basisX = new XYZ(r0.X, r1.X, r2.X);
                XYZ basisY = new XYZ(r0.Y, r1.Y, r2.Y);
                XYZ basisZ = new XYZ(r0.Z, r1.Z, r2.Z);
                var inverse = new Transform(XYZ.Zero, basisX, basisY, basisZ);
                inverse.Origin = inverse.OfVector(Origin).Negate();
                return inverse;
            }
        }
    }

    /// <summary>A local coordinate system: an origin and three axes.</summary>
    public class Frame
    {
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        internal XYZ Origin { get; private set; }
        internal XYZ BasisX { get; private set; }
        internal XYZ BasisY { get; private set; }
        internal XYZ BasisZ { get; private set; }

        /// <summary>Moves the frame by transform.</summary>
        public void Transform(Transform transform)
        {
            Origin = transform.OfPoint(Origin);
            BasisX = transform.OfVector(BasisX);
            BasisY = transform.OfVector(BasisY);
            BasisZ = transform.OfVector(BasisZ);
        }
    }
}
