/*
 * Element extension helpers: finding elements whose bounding boxes overlap a given element's box,
 * keeping elements whose location line contains a point, looking up a connector by id and reading
 * a built-in category. Assembly instances take their box from an assembly-specific helper, other
 * elements from their model bounding box.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.Utilities
{
    internal static class ElementUtils
    {
        /// <summary>
        /// Null elements and elements without a box give an empty list; the result can include the
        /// element itself.
        /// </summary>
        internal static List<Element> GetIntersectingElements(this Element element)
        {
            if (element == null) return new List<Element>();

            BoundingBoxXYZ box = element.GetBoundingBoxXYZ();
            if (box == null) return new List<Element>();

            return ElementSelections.GetElements(element.Document, box);
        }

        internal static BoundingBoxXYZ GetBoundingBoxXYZ(this Element element)
        {
            return element is AssemblyInstance
                ? ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetAssemblyElementsBBox((AssemblyInstance)element)
                : element.get_BoundingBox(null);
        }

        /// <summary>
        /// Returns null, not an empty sequence, for null input; the filter is deferred and runs
        /// only when the result is enumerated.
        /// </summary>
        internal static IEnumerable<Element> GetStraightsAtCoordinate(this IEnumerable<Element> elements, XYZ coord, double tolerance = 0.000000001)
        {
            if (elements == null) return null;

            return elements.Where(x =>
            {
                Line curve = x.GetLocationCurveLine();
                return curve != null && coord.IsBetweenEndPoints(curve, tolerance);
            });
        }

        /// <summary>
        /// Returns null when no connector has the requested id.
        /// </summary>
        internal static Connector FindConnectorById(this Element element, int id)
        {
            foreach (Connector connector in element.GetConnectorManager().Connectors)
            {
                if (connector.Id == id) return connector;
            }
            return null;
        }

        internal static BuiltInCategory GetCategory(this Element element)
        {
            return element.Category.BuiltInCategory;
        }
    }
}
