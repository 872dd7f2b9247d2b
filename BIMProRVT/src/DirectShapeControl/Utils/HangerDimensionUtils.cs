/*
 * Places one linear dimension through the rods of hangers the user picks, plus any perpendicular
 * grids or elements they choose. RunHangerDimension drives the picking in order: hangers assigned
 * to a run, then perpendicular references along that run, then a point marking where the dimension
 * line sits. It then builds the dimension inside one transaction. GetDimensionInfo turns each
 * hanger into the reference of the rod nearest that point and records the rod's position.
 * GetGeometryRefsFromElements adds the other picked references. GetDimensionLine places the line
 * parallel to the first two rod points and shifted toward the picked point. Everything runs in a
 * transaction group that is rolled back on any cancel.
 */
using DirectShapeModel;
using DirectShapeControl.Utils.Controllers;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Utils.Cache;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using DirectShapeControl.DirectShapeUtils.Controllers;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using DirectShapeControl.Model.Enums;
using DirectShapeModel.Hangers.Settings;

using Galrinix.Revit;

using BradeLia.Revit.ElementDistillation;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils
{
    public static class HangerDimensionUtils
    {
        /// <summary>
        /// Always returns Succeeded, whether the user cancels, nothing is found, or an exception is
        /// logged. The three selection controllers are disposed in the finally block on every path.
        /// </summary>
        public static Result RunHangerDimension(UIDocument uIDoc)
        {
            var editAssignementViewController = new EditAssignmentViewController(uIDoc);
            var singleSelectionViewController = new SingleSelectionViewController(uIDoc);
            var multiSelectionViewController = new MultiSelectionViewController(uIDoc);

            var doc = uIDoc.Document;
            var activeView = doc.ActiveView;
            // Every cancel path rolls the group back explicitly. After an exception the group is
            // neither assimilated nor rolled back here, so the using block disposes it while still
            // started.
            using (var transGroup = new TransactionGroup(uIDoc.Document, "Dimension Hangers"))
            {
                transGroup.Start();
                try
                {
                    var result = editAssignementViewController.StartCustomSelectHangersGroup(
                        false, 
                        isSelectionRestricted: true,
                        hangerAssignmentTypes: HangerAssignmentTypes.MUlTIPLE);

                    if (result == Result.Cancelled)
                    {
                        transGroup.RollBack();
                        return Result.Succeeded;
                    }

                    // Ids that no longer resolve to a DirectShape are dropped, so the list can be
                    // shorter than the selection.
                    var hangers = editAssignementViewController.SelectedHangersIds.
                                                                Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).
                                                                Where(h => h != null).
                                                                ToList();
                    
                    if (!hangers.Any())
                    {
                        transGroup.RollBack();
                        return Result.Succeeded;
                    }

                    // The run line comes from the first assigned element's location curve and is
                    // in that element's document coordinates.
                    var line = (editAssignementViewController.SelectedGalrinix.FirstOrDefault().Location as LocationCurve).Curve as Line;
                    // Link information is taken from the first hanger only and is applied to the
                    // whole selection.
                    var hangerInfo = HangerUtils.GetDocumentInfo(hangers.FirstOrDefault());
                    // Transforming the run line by the link transform puts it in host coordinates,
                    // so perpendicular picks are tested against where the run actually appears.
                    var resultAligned = multiSelectionViewController.SelectPerpendicularElementsPointsIgnoreEmptySelection((line.CreateTransformed(hangerInfo.GetRevitLinkTransform()) as Line));
                    if (resultAligned == Result.Cancelled)
                    {
                        transGroup.RollBack();
                        return Result.Succeeded;
                    }
                    
                    resultAligned = singleSelectionViewController.SelectPoint();
                    if (resultAligned == Result.Cancelled)
                    {
                        transGroup.RollBack();
                        return Result.Succeeded;
                    }
                        
                    TransactionUtils.WrapInTransaction(
                        doc,
                        () =>
                        {
                            var points = new List<XYZ>();
                            // points is filled as a side effect, one entry per hanger reference
                            // and in hanger order. The hanger references are therefore appended
                            // before the perpendicular ones.
                            var linearArray = GetDimensionInfo(hangers, points, singleSelectionViewController.SelectedPoint);
                            GetGeometryRefsFromElements(doc, multiSelectionViewController.SelectedPointsReferences, linearArray);
                            // A dimension needs at least two references, and its line a rod point.
                            // With fewer, the transaction commits with nothing created.
                            if (linearArray.Size < 2 || points.Count == 0)
                            {
                                return;
                            }
                           
                            var dimType = GetDefaultLinearDimensionType(doc);
                            if (dimType is null)
                            {
                                return;
                            }

                            // With a single rod point, the line runs along the run.
                            var secondPoint = points.Count > 1 ? points[1] : points[0] + hangerInfo.GetRevitLinkTransform().OfVector(line.Direction);
                            doc.Create.NewDimension(activeView, GetDimensionLine(points[0], secondPoint, singleSelectionViewController.SelectedPoint), linearArray, dimType);
                        },
                        "Dimension Hangers");
                    transGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
                finally
                {
                    editAssignementViewController.Dispose();
                    singleSelectionViewController.Dispose();
                    multiSelectionViewController.Dispose();
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// The line is drawn through the two points and shifted sideways by the picked point's
        /// distance from their line. Example: points (0,0,0) and (10,0,0) with pick (3,2,0) give a
        /// perpendicular of (0,1,0) and an offset of 2, so the line runs from (0,2,0) to (10,2,0).
        /// </summary>
        private static Line GetDimensionLine(XYZ firstPoint, XYZ secondPoint, XYZ dimLocation)
        {
            var perpendicular = GetPerpendicularDirection(firstPoint, secondPoint, dimLocation);
            var projectedPoint = ProjectPointOntoLine(firstPoint, secondPoint, dimLocation);
            var offsetVector = projectedPoint.DistanceTo(dimLocation);

            var offsetStart = firstPoint + perpendicular * offsetVector;
            var offsetEnd = secondPoint + perpendicular * offsetVector;

            // The end takes the start's Z, so the dimension line stays level even when the two rod
            // points differ in height.
            return Line.CreateBound(offsetStart, new XYZ(offsetEnd.X, offsetEnd.Y, offsetStart.Z));
        }

        /// <summary>
        /// Hangers with no stored rod points or no settings are skipped. So is a hanger whose
        /// nearest rod has no matching geometry line. Otherwise exactly one reference and one point
        /// are added per hanger.
        /// </summary>
        private static ReferenceArray GetDimensionInfo(List<DirectShape> hangers, List<XYZ> points, XYZ dimPosition)
        {
            var refArray = new ReferenceArray();
            foreach (var hanger in hangers)
            {
                List<PointData> rodsPoints = HangerParametersUtils.GetRodsPointData(hanger);
                if (rodsPoints.IsNullOrEmpty())
                {
                    continue;
                }

                HangerSettings settings = HangerParametersUtils.GetHangerProperties(hanger);
                if (settings is null)
                {
                    continue;
                }
                
                XYZ nearestPoint = GetNearestRodPoint(rodsPoints, dimPosition);
                Reference rodReference = GetNearestReference(hanger, nearestPoint, GetTolerance(settings));
                if (rodReference != null)
                {
                    refArray.Append(rodReference);
                    points.Add(nearestPoint);
                }
            }

            return refArray;
        }

        /// <summary>
        /// Grids are dimensioned through a reference to the grid element itself. Straight elements
        /// other than fabrication parts have the picked reference replaced by the first geometry
        /// line that carries a reference. If no such line exists, nothing is added for that
        /// element. Any other element keeps the reference as picked.
        /// </summary>
        private static void GetGeometryRefsFromElements(Document doc, List<Reference> refs, ReferenceArray refArray)
        {
            foreach (Reference r in refs)
            {
                Element el = doc.GetElement(r.ElementId);
                if (el is Grid)
                {
                    refArray.Append(new Reference(el));
                    continue;
                }

                if (el.IsStraight() && !(el is FabricationPart))
                {
                    // Including non-visible objects and computing references in the active view
                    // makes centre-line geometry available as a dimension reference.
                    Options opts = new Options
                    {
                        IncludeNonVisibleObjects = true,
                        View = doc.ActiveView,
                        ComputeReferences = true
                    };

                    var line = el.get_Geometry(opts).OfType<Line>().FirstOrDefault(p => p.Reference != null);
                    if (line != null)
                    {
                        refArray.Append(line.Reference);
                    }

                    continue;
                }

                refArray.Append(r);
            }
        }

        /// <summary>
        /// Returns the rod point closest to the picked position. XYZ.Zero is only reached for an
        /// empty list, which GetDimensionInfo never passes because it skips empty lists first.
        /// </summary>
        private static XYZ GetNearestRodPoint(List<PointData> points, XYZ dimPosition)
        {
            if (points.Count == 1)
            {
                return points.First().Point.AsXYZ();
            }

            return points.Select(p => p.Point.AsXYZ())
                         .OrderBy(p => p.DistanceTo(dimPosition))
                         .FirstOrDefault() ?? XYZ.Zero;
        }

        /// <summary>
        /// Only Line objects in the hanger's top-level geometry are checked. A line matches when
        /// its origin and the rod point, both passed through ProjectOntoXYPlane, agree within the
        /// tolerance. The first match wins, and null is returned if none matches.
        /// </summary>
        private static Reference GetNearestReference(DirectShape shape, XYZ point, double tolerance = 0.01)
        {
            var opt = new Options { ComputeReferences = true };
            var geos = shape.get_Geometry(opt);

            Reference reference = null;
            foreach (var geoObj in geos)
            {
                if (geoObj is Line line)
                {
                    var projectedLineOrigin = DirectShapeControl.Geometry.Utils.GeometryUtils.ProjectOntoXYPlane(line.Origin);
                    var projectedPoint = DirectShapeControl.Geometry.Utils.GeometryUtils.ProjectOntoXYPlane(point);
                    if (projectedLineOrigin.IsAlmostEqualTo(projectedPoint, tolerance))
                    {
                        reference = line.Reference;
                        break;
                    }
                }
            }

            return reference;
        }

        /// <summary>
        /// The tolerance widens to the strap's top extension. For duct straps it is the larger of
        /// the two top extensions, e.g. 0.5 and 0.75 give 0.75. All other hanger types use 0.01.
        /// </summary>
        private static double GetTolerance(HangerSettings hangerSettings)
        {
            if (hangerSettings is DuctStrapHangerSettings ductStrapHangerSettings)
            {
                return Math.Max(ductStrapHangerSettings.TopExtension, ductStrapHangerSettings.RightTopExtension);
            }

            if (hangerSettings is RoundStrapHangerSettings roundStrapHangerSettings)
            {
                return roundStrapHangerSettings.TopExtension;
            }
 
            return 0.01;
        }
        
        /// <summary>
        /// Takes the first linear dimension type in collector order, or null if the document has
        /// none, which makes the caller create nothing.
        /// </summary>
        private static DimensionType GetDefaultLinearDimensionType(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(DimensionType))
                .Cast<DimensionType>()
                .FirstOrDefault(dt => dt.StyleType == DimensionStyleType.Linear);
        }
        
        private static XYZ GetPerpendicularDirection(XYZ p1, XYZ p2, XYZ dimLocation)
        {
            // Calculate the vector along the original line
            var normalizedP1 = (p2 - p1).Normalize();
            
            // Calculate the normal of the plane formed by the two points and the dimension position
            var planeNormal = (p2 - p1).CrossProduct(dimLocation - p1).Normalize();
            
            // The perpendicular direction will be the cross product of the line direction and the plane normal
            var result = normalizedP1.CrossProduct((p2 - p1).CrossProduct(dimLocation - p1).Normalize()).Normalize();
            
            // Check the direction relative to the dimension position
            var dimensionVector = dimLocation - p1;
            // The cross products give a perpendicular whose sign depends on the point order, so it
            // is flipped to point toward the picked location. In the (0,0,0), (10,0,0), (3,2,0)
            // example the raw result is (0,-1,0), the dot product is -2, and it becomes (0,1,0).
            if (dimensionVector.DotProduct(result) < 0)
            {
                result = -result;
            }

            return result;
        }

        /// <summary>
        /// Returns the foot of the perpendicular from point to the infinite line through the two
        /// points. For example, (3,2,0) on the line from (0,0,0) to (10,0,0) gives (3,0,0).
        /// </summary>
        private static XYZ ProjectPointOntoLine(XYZ lineStart, XYZ lineEnd, XYZ point)
        {
            var lineDirection = (lineEnd - lineStart).Normalize();
            var pointVector = point - lineStart;
            var projectedDistance = pointVector.DotProduct(lineDirection);

            return lineStart + lineDirection * projectedDistance;
        }
    }
}
