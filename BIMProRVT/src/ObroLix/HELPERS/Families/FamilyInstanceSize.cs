/*
 * Reads a family instance's bounding box, taking Height from its Y span and Width from its X span.
 */
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Families
{
    internal class FamilyInstanceSize
    {
        public BoundingBoxXYZ Bounds { get; private set; }
        public double Height { get; private set; }
        public FamilyInstance Instance { get; private set; }
        public double Width { get; private set; }

        public FamilyInstanceSize(FamilyInstance instance)
        {
            Instance = instance;
            var ownerView = instance.Document.GetElement(instance.OwnerViewId) as View;
            Bounds = instance.get_BoundingBox(ownerView);
            // With no bounding box, Height and Width both stay zero.
            if (Bounds != null)
            {
                Height = Bounds.Max.Y - Bounds.Min.Y;
                Width = Bounds.Max.X - Bounds.Min.X;
            }
        }
    }
}
