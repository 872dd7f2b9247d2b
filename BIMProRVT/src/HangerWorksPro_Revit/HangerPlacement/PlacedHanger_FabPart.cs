/*
 * Holds a placed fabrication hanger and its placement point; unlike the direct-shape wrapper, it
 * does no null checks.
 */
using Autodesk.Revit.DB;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class PlacedHanger_FabPart : IPlacedHanger
    {
        public Element Hanger { get; }
        public XYZ HangerPosition { get; }

        public PlacedHanger_FabPart(Element hanger, XYZ hangerPosition)
        {
            Hanger = hanger;
            HangerPosition = hangerPosition;
        }
    }
}
