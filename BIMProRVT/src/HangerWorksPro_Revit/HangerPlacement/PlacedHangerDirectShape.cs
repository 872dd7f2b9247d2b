/*
 * Wraps a placed direct-shape hanger with the point it was placed at. The constructor rejects a
 * null shape or position through ThrowIfNull, and Hanger exposes the same DirectShape typed as an
 * Element.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.System_Classes;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class PlacedHangerDirectShape : IPlacedHanger
    {
        public Element Hanger => DirectShapeInstance;

        public XYZ HangerPosition { get; }

        internal DirectShape DirectShapeInstance { get; }

        public PlacedHangerDirectShape(DirectShape hanger, XYZ hangerPosition)
        {
            hanger.ThrowIfNull(nameof(hanger));
            hangerPosition.ThrowIfNull(nameof(hangerPosition));
            DirectShapeInstance = hanger;
            HangerPosition = hangerPosition;
        }
    }
}
