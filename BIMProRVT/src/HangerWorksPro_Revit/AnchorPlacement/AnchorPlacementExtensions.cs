/*
 * Helpers that find anchor family instances among elements and test where they sit. They find
 * anchors either directly or as nested sub-components. They build Revit bounding-box filters
 * around points. They test whether a point or an instance's location point lies on any of a set of
 * faces. The placement engine uses these to gather anchors from a selection and to keep only those
 * lying on selected structure faces. Each helper answers false or null on missing input instead of
 * throwing.
 */
using HangerWorksPro_Revit.FabPartHangerUpdating;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Logging;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Boolean = System.Boolean;
using Face = BradeLia.Maths.Geometry.Face;

namespace HangerWorksPro_Revit.AnchorPlacement
{
    internal static class AnchorPlacementExtensions
    {
        /// <summary>
        /// Non-FamilyInstance elements are dropped. An instance recognised as an anchor is returned
        /// as itself; any other instance contributes its nested sub-components that are anchors.
        /// The result is materialised with ToList.
        /// </summary>
        internal static IEnumerable<FamilyInstance> GetAnchors(this IEnumerable<Element> elements, AnchorSymbolDataPool anchorSymbolData)
        {
            return elements
                .OfType<FamilyInstance>()
                .SelectMany(x =>
                {
                    if (anchorSymbolData.IsExistingAnchor(x.Id))
                    {
                        return new[] { x };
                    }

                    return GetNestedAnchors(x, anchorSymbolData);
                })
                .ToList();
        }

        /// <summary>
        /// Only one level of sub-components is searched, and ids that resolve to non-FamilyInstance
        /// elements are skipped.
        /// </summary>
        private static IEnumerable<FamilyInstance> GetNestedAnchors(this FamilyInstance familyInstance,
            AnchorSymbolDataPool anchorSymbolData)
        {
            return familyInstance.GetSubComponentIds()
                .Where(x => anchorSymbolData.IsExistingAnchor(x))
                .Select(x => familyInstance.Document.GetElement(x))
                .OfType<FamilyInstance>();
        }

        /// <summary>
        /// Unlike GetNestedAnchors, membership is tested against the three id collections for
        /// single-rod, rod 1 and rod 2 anchors rather than IsExistingAnchor.
        /// </summary>
        internal static IEnumerable<FamilyInstance> GetNestedFamilyAnchors(this FamilyInstance familyInstance,
            AnchorSymbolDataPool anchorSymbolData)
        {
            return familyInstance.GetSubComponentIds()
                .Where(x => anchorSymbolData.AnchorsOnSingleRodHangers.Contains(x)
                    || anchorSymbolData.AnchorsOnRod1.Contains(x)
                    || anchorSymbolData.AnchorsOnRod2.Contains(x))
                .Select(x => familyInstance.Document.GetElement(x))
                .OfType<FamilyInstance>();
        }

        /// <summary>
        /// Returns null and logs an error for a null point list or a null or invalid size.
        /// </summary>
        internal static ElementFilter GetBoundingBoxFilter(this IEnumerable<XYZ> points, Length size)
        {
            if (points is null || size is null || !size.IsValid)
            {
                Log.Instance.Error("Invalid data passed to GetBoundingBoxFilter()", new StackTrace());
                return null;
            }

            List<ElementFilter> filters = points?.Select(x => x.GetBoundingBoxFilter(size))?.ToList();

            // An empty point list yields null, so callers must handle the no-filter case. Three
            // points, for example, give a LogicalOrFilter of three boxes. A single point returns
            // its box filter unwrapped, because LogicalOrFilter is only built for two or more.
            if (filters?.Count is 0)
            {
                return null;
            }
            else if (1 < filters?.Count)
            {
                return new LogicalOrFilter(filters);
            }
            else
            {
                return filters[0];
            }
        }
        /// <summary>
        /// The box is sized by the Length around the point and converted back to XYZ for an
        /// Outline. The filter then matches elements whose bounding boxes intersect that outline.
        /// </summary>
        internal static ElementFilter GetBoundingBoxFilter(this XYZ point, Length size)
        {
            BoundingBox bb = point.AsVector3().GetBoundingBox(size);
            Outline o = new Outline(bb.Min.AsXYZ(), bb.Max.AsXYZ());
            return new BoundingBoxIntersectsFilter(o);
        }

        /// <summary>
        /// A null face set counts as not containing the point.
        /// </summary>
        internal static bool ContainsPoint(this IEnumerable<Face> faces, Vector3 coordinate, double coplanarTolerance)
        {
            if (faces is null)
            {
                return false;
            }

            return faces.Any(face => face.Contains(coordinate, coplanarTolerance));
        }

        internal static bool ContainsInsertionPoint(this IEnumerable<Face> faces, FamilyInstance familyInstance, double coplanarTolerance)
        {
            if (faces is null)
            {
                return false;
            }

            // Instances without a location point, such as curve-based ones, are treated as not on
            // any face.
            XYZ location = familyInstance.GetLocationPoint();
            if (location is null)
            {
                return false;
            }

            Vector3 insertionPoint = location.AsVector3();

            return faces.Any(face => face.Contains(insertionPoint, coplanarTolerance));
        }
    }
}
