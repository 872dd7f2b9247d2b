/*
 * Extracts an element's placement as a point or a straight line, returning null when the location
 * is of another kind. Grids read their own curve instead of Location.
 */
using Autodesk.Revit.DB;

namespace BradeLia.Revit.ElementDistillation
{
    internal static class ElementLocation
    {
        internal static XYZ GetLocationPoint(this Element element)
        {
            return element.Location is LocationPoint location ? location.Point : null;
        }

        internal static Line GetLocationCurveLine(this Element element)
        {
            switch (element)
            {
                case Grid grid:
                    return grid.Curve as Line;
                default:
                    {
                        // Arcs and other curves that are not lines give null, as does a location
                        // that is not a curve.
                        return (element.Location as LocationCurve)?.Curve as Line;
                    }
            }
        }

        internal static Line GetTransformedLocationCurveLine(this Element element, Transform transform)
        {
            Line line = element.GetLocationCurveLine();

            // The transformed copy is cast back to Line, and a null input stays null.
            return line != null
                ? line.CreateTransformed(transform) as Line
                : line;
        }
    }
}
