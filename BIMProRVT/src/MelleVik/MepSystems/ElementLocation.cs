using Autodesk.Revit.DB;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// Where an element sits when it is read: its location point, or null when it has none (a
    /// curve-based element or no location at all).
    /// </summary>
    public class ElementLocation
    {
        public XYZ Point { get; private set; }

        public ElementLocation(Element element)
        {
            this.Point = (element?.Location as LocationPoint)?.Point;
        }
    }
}
