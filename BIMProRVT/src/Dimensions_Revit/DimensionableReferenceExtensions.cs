/*
 * Extension methods that pin a dimensionable reference to concrete Revit geometry and turn
 * references into Revit Reference objects. UpdateRefToClosestPlaneOrLine picks a face or line near
 * the reference's coordinate and records its kind, origin and direction. GetClosestReference later
 * uses those recorded values to find the matching geometry again and convert it into a reference.
 * DimToFittingInsteadOfStriaght follows a straight element's end connector to tell whether the
 * element beyond it is a non-straight element already in the reference set.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.VectorMath;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Extensions;
using Dimensions.Common.Constants;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Traversal;

namespace Dimensions_Revit
{
    internal static class DimensionableReferenceExtensions
    {
        public static bool UpdateRefToClosestPlaneOrLine(this DimensionableReference_Revit reference,
            BIMProElement_Revit dimensionedElement, XYZ dimensionDirection)
        {
            // None means that no geometry was found; the check after the branches then returns
            // false and leaves the reference untouched.
            var geometryObjectType = GeometryObjectTypes.None;
            XYZ geometryDirection = null;
            XYZ geometryOrigin = null;

            // Fabrication parts are searched on their own geometry. A face counts only if its
            // normal is parallel to the dimension direction; otherwise the line that ends at the
            // coordinate is used.
            if (reference.Element.Element as FabricationPart is { } part)
            {
                var closestPlanarFaceByCoord = GeometryUtils_4_4_2_2.GetFaceByCoord(part, reference.Coord);
                var closestLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(part, reference.Coord, false);

                if (closestPlanarFaceByCoord != null &&
                    closestPlanarFaceByCoord.FaceNormal.IsParallelTo(dimensionDirection))
                {
                    geometryObjectType = GeometryObjectTypes.PlanarFace;
                    geometryDirection = closestPlanarFaceByCoord.FaceNormal;
                    geometryOrigin = closestPlanarFaceByCoord.Origin;
                }
                else if (closestLine != null)
                {
                    geometryObjectType = GeometryObjectTypes.Line;
                    geometryDirection = closestLine.Direction;
                    geometryOrigin = closestLine.Origin;
                }
            }
            else
            {
                // Other elements use the reference point's lines and take the first line whose
                // direction is not almost equal to the element's location line. A line running the
                // opposite way is not almost equal, so it can be chosen. An element with no
                // straight location line, or whose lines all match its direction, yields no
                // geometry.
                var elementLine = ((dimensionedElement.Element.Location as LocationCurve)?.Curve) as Line;
                var referenceLines =
                    GeometryUtils_4_4_2_2.GetLines(reference.ReferencePoint).ToList();
                if (elementLine != null && referenceLines.FirstOrDefault(p => !p.Direction.IsAlmostEqualTo(elementLine.Direction)) is { } refLine)
                {
                    geometryObjectType = GeometryObjectTypes.Line;
                    geometryDirection = refLine.Direction;
                    geometryOrigin = refLine.Origin;
                }
            }

            // The geometry type is a string, so a blank value and None both mean that nothing
            // matched.
            if (string.IsNullOrWhiteSpace(geometryObjectType) || geometryObjectType.Equals(GeometryObjectTypes.None))
            {
                return false;
            }
            reference.UpdateDimensionableReference(geometryObjectType, geometryDirection.AsVector3(), geometryOrigin.AsVector3());
            return true;
        }

        public static bool DimToFittingInsteadOfStriaght(this DimensionableReference_Revit straightReference,
            IEnumerable<DimensionableReference_Revit> referenceSet, BIMProElementPool elementPool)
        {
            var set = new HashSet<BIMProElement_Revit>(referenceSet.Select(x => x.Element));
            // Only end connectors are kept; curve connectors are skipped. The one at the
            // reference's coordinate is taken as the end being dimensioned.
            var potentiallyCorrectRefToken =
                from a in straightReference.Element.ConnectorDatas.OfType<BradeLia.Revit.ElementDistillation.ConnectorData_Revit>().Where(p => p.RevitConnectorType != BradeLia.Common.Enumerations.RevitConnectorType.Curve) //lets grab the end connector data
                select a;

            var correctComponentEndConnector = potentiallyCorrectRefToken.ToList();
            var doesIt = false;

            if (correctComponentEndConnector.FirstOrDefault(p => p.CoordinateXYZ.IsAlmostEqualTo(straightReference.Coord)) is
                { } correctComponent)
            {
                // Depth 1 reaches the immediate neighbours across that connector. The element
                // itself is skipped by comparing id strings, and the loop stops at the first
                // non-straight neighbour that is in the set.
                var traversal = correctComponent.TraverseToDepth(1);

                foreach (var conData in traversal)
                {
                    if (conData.Id != straightReference.Element.Element.Id.ToString())
                    {
                        if (conData is BIMProElement_Revit revitEl && !revitEl.IsStraight && set.Contains(revitEl))
                        {
                            doesIt = true;

                            break;
                        }
                    }
                }
            }

            return doesIt;
        }

        /// <summary>
        /// The same as for a plain reference: a face whose normal is parallel to the dimension
        /// direction, else the line ending at the reference, becomes the reference's geometry.
        /// Returns false and leaves the reference unchanged when neither is found.
        /// </summary>
        public static bool UpdateRefToClosestPlaneOrLine(this DimensionableReference_4_4_2_2 reference,
            BIMProElement_Revit dimensionedElement, XYZ dimensionDirection)
        {
            // For every element kind, both the face and the line are searched on the element
            // itself, and the found geometry's own Revit Reference is stored with it.
            var element = reference.Element.Element;
            var closestPlanarFaceByCoord = GeometryUtils_4_4_2_2.GetFaceByCoord(element, reference.Coord);
            if (closestPlanarFaceByCoord != null && closestPlanarFaceByCoord.FaceNormal.IsParallelTo(dimensionDirection))
            {
                reference.UpdateDimensionableReference(closestPlanarFaceByCoord.Reference, closestPlanarFaceByCoord);
                return true;
            }

            var closestLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(element, reference.Coord, false);
            if (closestLine != null)
            {
                reference.UpdateDimensionableReference(closestLine.Reference, closestLine);
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the element on the far side of this reference's end connector is a
        /// non-straight element that also belongs to the reference set.
        /// </summary>
        public static bool DimToFittingInsteadOfStriaght(this DimensionableReference_4_4_2_2 straightReference,
            IEnumerable<DimensionableReference_4_4_2_2> referenceSet, BIMProElementPool elementPool)
        {
            var set = new HashSet<BIMProElement_Revit>(referenceSet.Select(x => x.Element));
            var endConnector = straightReference.Element.ConnectorDatas.OfType<BradeLia.Revit.ElementDistillation.ConnectorData_Revit>()
                .Where(p => p.RevitConnectorType != BradeLia.Common.Enumerations.RevitConnectorType.Curve)
                .FirstOrDefault(p => p.CoordinateXYZ.IsAlmostEqualTo(straightReference.Coord));
            // A coordinate that matches no end connector gives false without any traversal.
            if (endConnector == null)
            {
                return false;
            }

            return endConnector.TraverseToDepth(1)
                .Any(conData => conData.Id != straightReference.Element.Element.Id.ToString()
                    && conData is BIMProElement_Revit revitEl && !revitEl.IsStraight && set.Contains(revitEl));
        }

        /// <summary>
        /// The Revit reference of the geometry the reference stands on: its reference point's, or
        /// else its element's nearest geometry of the reference's kind, origin and direction.
        /// </summary>
        public static Reference GetClosestReference(this DimensionableReference_Revit reference)
        {
            // A placed reference point takes precedence over the element, so references that have
            // one are measured to that point's geometry.
            Element element = (Element)reference.ReferencePoint ?? reference.Element?.Element;
            if (element == null)
            {
                return null;
            }

            // When no geometry matches the recorded kind, origin and direction, null passes
            // through to the caller instead of an exception.
            return GeometryUtils_4_4_2_2.GetGeometryObjects(element)
                .GetClosestReferenceForDimensioning(element.Document, reference.Coord, reference.GeometryObjectType, reference.GeometryOrigin, reference.GeometryDirection)
                ?.ConvertToLongReference(element);
        }

        /// <summary>
        /// Nothing is cached, so each call repeats the full geometry search.
        /// </summary>
        public static Reference GetReference(this DimensionableReference_Revit reference) => reference.GetClosestReference();

        /// <summary>
        /// The references in order; references with no Revit reference are left out.
        /// </summary>
        public static ReferenceArray GetReferenceArray(this IEnumerable<DimensionableReference_Revit> references)
        {
            var referenceArray = new ReferenceArray();
            // Input order is kept. A reference with no match is dropped without notice, so the
            // array can be shorter than the input.
            foreach (var reference in references.Select(x => x.GetReference()).Where(x => x != null))
            {
                referenceArray.Append(reference);
            }
            return referenceArray;
        }
    }
}
