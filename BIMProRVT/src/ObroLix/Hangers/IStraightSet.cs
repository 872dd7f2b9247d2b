/*
 * A Guid-identified set of straight elements with a direction and a placement line, settable
 * element and coordinate lists, and a lookup of straights at a point.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ObroLix.Hangers
{
    public interface IStraightSet
    {
        System.Guid Id
        {
            get;
        }

        XYZ Direction { get; }

        Line PlacementLine { get; }

        List<Element> Straights
        {
            get;
            set;
        }

        List<XYZ> OLetCoords
        {
            get;
            set;
        }

        List<Element> GetStraightsAtCoordinate(XYZ coord);
    }
}
