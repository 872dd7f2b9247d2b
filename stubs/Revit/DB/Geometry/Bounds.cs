// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
namespace Autodesk.Revit.DB
{
    /// <summary>A box given by its corners in its own coordinates, placed in the model by Transform.</summary>
    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class BoundingBoxUV
    {
        internal BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    /// <summary>An axis-aligned box in model coordinates.</summary>
    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; }
        public XYZ MaximumPoint { get; }

        public bool IsValidObject => true;

        public bool IsEmpty =>
            MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;

        public bool Intersects(Outline outline, double tolerance) =>
            MinimumPoint.X <= outline.MaximumPoint.X + tolerance && outline.MinimumPoint.X <= MaximumPoint.X + tolerance &&
            MinimumPoint.Y <= outline.MaximumPoint.Y + tolerance && outline.MinimumPoint.Y <= MaximumPoint.Y + tolerance &&
            MinimumPoint.Z <= outline.MaximumPoint.Z + tolerance && outline.MinimumPoint.Z <= MaximumPoint.Z + tolerance;

        /// <summary>True when the other box lies within this one, widened by the tolerance.</summary>
        public bool ContainsOtherOutline(Outline outline, double tolerance) =>
            outline.MinimumPoint.X >= MinimumPoint.X - tolerance && outline.MaximumPoint.X <= MaximumPoint.X + tolerance &&
            outline.MinimumPoint.Y >= MinimumPoint.Y - tolerance && outline.MaximumPoint.Y <= MaximumPoint.Y + tolerance &&
            outline.MinimumPoint.Z >= MinimumPoint.Z - tolerance && outline.MaximumPoint.Z <= MaximumPoint.Z + tolerance;
    }
}
