/*
 * Builds one linear Revit dimension across selected hanger rods and other picked elements.
 * RunHangerDimension runs three picks inside one transaction group: hangers, then elements
 * perpendicular to the run, then a location point. Any cancelled pick rolls the group back. In one
 * transaction, GetDimensionInfo maps each hanger's stored rod points to a rod point and a line
 * reference, and GetGeometryRefsFromElements adds the picked elements. GetDimensionLine then
 * places the line beside the rods, toward the picked point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using DirectShapeControl.DirectShapeUtils.Controllers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Controllers;
using Galrinix.Revit;
using BradeLia.Logging;

using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.FormTypes;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.Transactions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

using Newtonsoft.Json;

using Pipe.Entities;

namespace DirectShapeControl.Utils
{
    public static class HangerDimensionUtils
    {
        /// <summary>
        /// Returns Result.Succeeded on every path: a created dimension, any cancellation, an empty
        /// hanger list and a logged exception. The group is assimilated only when the inner
        /// transaction completes without throwing.
        /// </summary>
        public static Result RunHangerDimension(UIDocument uIDoc)
        {
            var editAssignmentViewController = new EditAssignmentViewController(uIDoc);
            var selController = new SingleSelectionViewController(uIDoc);
            var multiSelectionViewController = new MultiSelectionViewController(uIDoc);

            var doc = uIDoc.Document;
            var view = doc.ActiveView;
            using var tg = new TransactionGroup(uIDoc.Document, "Dimension Hangers");
            tg.Start();
            try
            {
                if (editAssignmentViewController.StartCustomSelectHangersGroup(
                    false, null, false, true, HangerAssignmentTypes.MUlTIPLE) == Result.Cancelled)
                {
                    tg.RollBack();
                    return Result.Succeeded;
                }

                // Ids that don't resolve to a DirectShape in the host document are dropped.
                var hangers = editAssignmentViewController.SelectedHangersIds.Select(
                    hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null).ToList();

                if (!hangers.Any())
                {
                    tg.RollBack();
                    return Result.Succeeded;
                }

                // The run's line is taken from the first element in SelectedGalrinix. It is
                // transformed by the first hanger's document info before the perpendicular pick,
                // so the pick works against the line in host coordinates.
                var line = (editAssignmentViewController.SelectedGalrinix.FirstOrDefault().Location as LocationCurve)
                    .Curve as Line;
                var hangerInfo = HangerUtils.GetDocumentInfo(hangers.FirstOrDefault(), null);

                var res = multiSelectionViewController
                    .SelectPerpendicularElementsPointsIgnoreEmptySelection(
                        line.CreateTransformed(hangerInfo.GetRevitLinkTransform()) as Line);

                if (res == Result.Cancelled)
                {
                    tg.RollBack();
                    return Result.Succeeded;
                }

                res = selController.SelectPoint();
                if (res == Result.Cancelled)
                {
                    tg.RollBack();
                    return Result.Succeeded;
                }
                
                TransactionUtils.WrapInTransaction(doc, () =>
                {
                    var points = new List<XYZ>();
                    // points grows in step with dimRefs, so points[i] is the rod point behind the
                    // i-th hanger reference. Picked-element references are appended after these.
                    var dimRefs = GetDimensionInfo(hangers, points, selController.SelectedPoint);
                    GetGeometryRefsFromElements(doc, multiSelectionViewController.SelectedPointsReferences, dimRefs);
                    
                    // A dimension needs at least two references and one hanger rod point. With
                    // fewer, the transaction closes without creating one.
                    if (dimRefs.Size < 2 || points.Count == 0)
                    {
                        return;
                    }

                    var dimensionType = GetDefaultLinearDimensionType(doc);
                    if (dimensionType == null) return;
                    
                    // Uses points[0] and points[1]; with a single rod point, the line runs along
                    // the run. References from picked elements alone add no points.
                    doc.Create.NewDimension(
                        view,
                        GetDimensionLine(points[0], points.Count > 1 ? points[1] : points[0] + hangerInfo.GetRevitLinkTransform().OfVector(line.Direction), selController.SelectedPoint),
                        dimRefs,
                        dimensionType);
                    
                }, "Dimension Hangers");
                tg.Assimilate();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Shifts the segment sideways toward dimLocation by dimLocation's distance from the
        /// infinite line through the two points. Example: (0,0,0) and (10,0,0) with dimLocation
        /// (5,3,0) give perpendicular (0,1,0) and distance 3, so the line runs from (0,3,0) to
        /// (10,3,0). The second end takes the first end's Z.
        /// </summary>
        private static Line GetDimensionLine(XYZ firstPoint, XYZ secondPoint, XYZ dimLocation)
        {
            var perpendicular = GetPerpendicularDirection(firstPoint, secondPoint, dimLocation);
            var dist = ProjectPointOntoLine(firstPoint, secondPoint, dimLocation).DistanceTo(dimLocation);
            var p1 = firstPoint + perpendicular * dist;
            var p2 = secondPoint + perpendicular * dist;
            return Line.CreateBound(p1, new XYZ(p2.X, p2.Y, p1.Z));
        }

        /// <summary>
        /// For each hanger, keeps the stored rod point nearest dimPosition and the hanger line
        /// found at it. A hanger is skipped when the property is missing or blank, its list is
        /// empty, or no line matches. When skipped, it adds to neither collection, so the two stay
        /// equal in length and in hanger order.
        /// </summary>
        private static ReferenceArray GetDimensionInfo(
            List<DirectShape> hangers, List<XYZ> points, XYZ dimPosition)
        {
            var array = new ReferenceArray();
            foreach (var directShape in hangers)
            {
                var pointsString = directShape
                    .get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid)?.AsString();

                if (string.IsNullOrWhiteSpace(pointsString)) continue;
                var pointsData = JsonConvert.DeserializeObject<List<PointData>>(pointsString);
                if (!pointsData.Any()) continue;
                var nearestPoint = GetNearestRodPoint(pointsData, dimPosition);
                var reference = GetNearestReference(directShape, nearestPoint);
                if (reference == null) continue;
                array.Append(reference);
                points.Add(nearestPoint);
            }
            return array;
        }

        /// <summary>
        /// A grid gives a reference to the whole grid. A straight element that is not a fabrication
        /// part gives its first line that has a reference, taken from the active-view geometry; if
        /// it has none, that element adds nothing. Anything else keeps the picked reference.
        /// </summary>
        private static void GetGeometryRefsFromElements(
            Document doc, List<Reference> refs, ReferenceArray refArray)
        {
            foreach (var reference in refs)
            {
                var el = doc.GetElement(reference.ElementId);
                if (el is Grid)
                {
                    refArray.Append(new Reference(el));
                    continue;
                }

                if (el.IsStraight() && el is not FabricationPart)
                {
                    var options = new Options
                                  {
                                      IncludeNonVisibleObjects = true,
                                      View = doc.ActiveView,
                                      ComputeReferences = true
                                  };
                    var line = el
                               .get_Geometry(options)
                               .OfType<Line>()
                               .FirstOrDefault(p => p.Reference != null);
                    if (line != null)
                        refArray.Append(line.Reference);
                    continue;
                }
                refArray.Append(reference);
            }
        }

        /// <summary>
        /// Returns the rod point nearest in 3D to the picked location; a single point is returned
        /// without measuring. An empty list would give XYZ.Zero.
        /// </summary>
        private static XYZ GetNearestRodPoint(List<PointData> points, XYZ dimPosition)
        {
            if (points.Count == 1)
            {
                return points.First().Point.AsXYZ();
            }
            
            return points
                   .Select(p => p.Point.AsXYZ())
                   .OrderBy(p => p.DistanceTo(dimPosition))
                   .FirstOrDefault() ?? XYZ.Zero;
        }

        /// <summary>
        /// Returns the reference of the first top-level geometry line whose origin matches point in
        /// plan within tolerance. Heights are ignored, so a vertical rod line matches at any
        /// elevation. Lines inside geometry instances are not checked, and null means nothing
        /// matched.
        /// </summary>
        private static Reference GetNearestReference(
            DirectShape shape, XYZ point, double tolerance = 0.01)
        {
            var opt = new Options { ComputeReferences = true };
            var geom = shape.get_Geometry(opt);
            Reference closestRef = null;
            
            foreach (var geoObj in geom)
            {
                if (geoObj is not Line line) continue;
                var p1 =  line.Origin.ProjectOntoXYPlane();
                var p2 =  point.ProjectOntoXYPlane();
                var distance = p1.IsAlmostEqualTo(p2, tolerance);
                if (!distance) continue;
                closestRef = line.Reference;
                break;
            }
            return closestRef;
        }

        /// <summary>
        /// Takes the first linear type in collector order. Null makes RunHangerDimension skip
        /// creating the dimension.
        /// </summary>
        private static DimensionType GetDefaultLinearDimensionType(Document doc)
        {
            return new FilteredElementCollector(doc)
                   .OfClass(typeof(DimensionType))
                   .Cast<DimensionType>()
                   .FirstOrDefault(dt => dt.StyleType == DimensionStyleType.Linear); // Linear dimension type
        }

        /// <summary>
        /// Crossing the line direction with the normal of the plane through p1, p2 and dimLocation
        /// gives a unit vector in that plane, perpendicular to p1→p2. The dot-product check flips
        /// it so it points toward dimLocation.
        /// </summary>
        private static XYZ GetPerpendicularDirection(XYZ p1, XYZ p2, XYZ dimLocation)
        {
            var lineVec = (p2 - p1).Normalize();
            var n = (p2 - p1).CrossProduct(dimLocation - p1).Normalize();
            var perpendicular = lineVec.CrossProduct((p2 - p1).CrossProduct(dimLocation - p1).Normalize()).Normalize();
            if ((dimLocation - p1).DotProduct(perpendicular) < 0)
            {
                perpendicular = -perpendicular;
            }
            return perpendicular;
        }
        
        /// <summary>
        /// Returns the foot of the perpendicular on the infinite line. t is not clamped: lineStart
        /// (0,0,0), lineEnd (10,0,0) and point (12,4,0) give t = 12 and (12,0,0).
        /// </summary>
        private static XYZ ProjectPointOntoLine(XYZ lineStart, XYZ lineEnd, XYZ point)
        {
            var lineDir = (lineEnd - lineStart).Normalize();
            var t = (point - lineStart).DotProduct(lineDir);
            return lineStart + (lineDir * t);
        }
    }
}
