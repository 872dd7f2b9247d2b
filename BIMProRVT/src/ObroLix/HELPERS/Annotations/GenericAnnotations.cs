/*
 * Places dimension-to-grid annotation family instances for MEP and fabrication elements in a view,
 * and holds category sets used to sort annotations. AddDimensionToGrids reads an element's
 * non-curve connectors to build a run line, asks DimensionHelpers for the nearest grid parallel to
 * that line and the nearest grid along its plan perpendicular, and picks a reference point on the
 * element. It then calls addDimensionToGrid once per grid, which creates the instance at that
 * point, rotates it toward the grid and writes the grid name, side flag, distance and view scale
 * into family parameters. Because elements are created and changed, these calls must run inside an
 * open Revit transaction. The other helpers test elements for grid parallelism and project points
 * onto a view's sketch plane.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using static BradeLia.Data.KeyDefs;
using BradeLia.Revit;
using BradeLia.Revit.VectorMath;

using System.Collections.Generic;
using System.Linq;
using System;

using Autodesk.Revit.DB.Plumbing;
using System.Windows.Documents;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Extensions;
using System.Windows.Forms;
using Dimensions_Revit;
using ViewFrames_Revit;
using ViewFrames_Revit.Views;
using ViewUtils = ViewFrames_Revit.Views.ViewUtils;

namespace ObroLix.HELPERS.Annotations
{
    /// <summary>
    /// Stateless helpers; the category sets below are shared static data built once when the class
    /// is first used.
    /// </summary>
    internal static class GenericAnnotations
    {

        /// <summary>
        /// Set holding only the generic annotation category, kept apart so callers can test it
        /// separately from the other annotation kinds.
        /// </summary>
        internal static HashSet<BuiltInCategory> GenericAnnotationCategories = new HashSet<BuiltInCategory>()
        {
            BuiltInCategory.OST_GenericAnnotation
        };
        /// <summary>
        /// Annotation categories given as raw integers cast to BuiltInCategory; as a HashSet, an
        /// entry listed twice is stored once.
        /// </summary>
        internal static HashSet<BuiltInCategory> OtherAnnotationCategories = new HashSet<BuiltInCategory>()
        {
            (BuiltInCategory)(-2000900),
            (BuiltInCategory)(-2000903),
            (BuiltInCategory)(-2000902),
            (BuiltInCategory)(-2000901),
            (BuiltInCategory)(-2006110),
            (BuiltInCategory)(-2000537),
            (BuiltInCategory)(-2000550),
            (BuiltInCategory)(-2006100),
            (BuiltInCategory)(-2000350),
            (BuiltInCategory)(-2000260),
            (BuiltInCategory)(-2000223),
            (BuiltInCategory)(-2008005),
            (BuiltInCategory)(-2007004),
            (BuiltInCategory)(-2000535),
            (BuiltInCategory)(-2000263),
            (BuiltInCategory)(-2005111),
            (BuiltInCategory)(-2000220),
            (BuiltInCategory)(-2000107),
            (BuiltInCategory)(-2000240),
            (BuiltInCategory)(-2000193),
            (BuiltInCategory)(-2008151),
            (BuiltInCategory)(-2008059),
            (BuiltInCategory)(-2008058),
            (BuiltInCategory)(-2000191),
            (BuiltInCategory)(-2000083),
            (BuiltInCategory)(-2000530),
            (BuiltInCategory)(-2000902),
            (BuiltInCategory)(-2000710),
            (BuiltInCategory)(-2000713),
            (BuiltInCategory)(-2000712),
            (BuiltInCategory)(-2000711),
            (BuiltInCategory)(-2006060),
            (BuiltInCategory)(-2000570),
            (BuiltInCategory)(-2006000),
            (BuiltInCategory)(-2000301),
            (BuiltInCategory)(-2000200),
            (BuiltInCategory)(-2005110),
            (BuiltInCategory)(-2000264),
            (BuiltInCategory)(-2000263),
            (BuiltInCategory)(-2000265),
            (BuiltInCategory)(-2000938),
            (BuiltInCategory)(-2000131),
            (BuiltInCategory)(-2000129),
            (BuiltInCategory)(-2000130),
            (BuiltInCategory)(-2000125),
            (BuiltInCategory)(-2000944),
            (BuiltInCategory)(-2006090),
            (BuiltInCategory)(-2009005),
            (BuiltInCategory)(-2009028),
            (BuiltInCategory)(-2009010),
            (BuiltInCategory)(-2000300),
            (BuiltInCategory)(-2000280),
            (BuiltInCategory)(-2000282),
            (BuiltInCategory)(-2000281),
            (BuiltInCategory)(-2000283),
            (BuiltInCategory)(-2000198),
            (BuiltInCategory)(-2000515),
        };

        /// <summary>
        /// Tag categories, also given as raw integers cast to BuiltInCategory.
        /// </summary>
        internal static HashSet<BuiltInCategory> TagCategories = new HashSet<BuiltInCategory>()
        {
            (BuiltInCategory)(-2008014),
            (BuiltInCategory)(-2009649),
            (BuiltInCategory)(-2009650),
            (BuiltInCategory)(-2009651),
            (BuiltInCategory)(-2009652),
            (BuiltInCategory)(-2009654),
            (BuiltInCategory)(-2000955),
            (BuiltInCategory)(-2000956),
            (BuiltInCategory)(-2009656),
            (BuiltInCategory)(-2009655),
            (BuiltInCategory)(-2009653),
            (BuiltInCategory)(-2005252),
            (BuiltInCategory)(-2005020),
            (BuiltInCategory)(-2000268),
            (BuiltInCategory)(-2008127),
            (BuiltInCategory)(-2008131),
            (BuiltInCategory)(-2005001),
            (BuiltInCategory)(-2005002),
            (BuiltInCategory)(-2008082),
            (BuiltInCategory)(-2008129),
            (BuiltInCategory)(-2008133),
            (BuiltInCategory)(-2005025),
            (BuiltInCategory)(-2005012),
            (BuiltInCategory)(-2008084),
            (BuiltInCategory)(-2005028),
            (BuiltInCategory)(-2000460),
            (BuiltInCategory)(-2008017),
            (BuiltInCategory)(-2008005),
            (BuiltInCategory)(-2007004),
            (BuiltInCategory)(-2008061),
            (BuiltInCategory)(-2008153),
            (BuiltInCategory)(-2008154),
            (BuiltInCategory)(-2008003),
            (BuiltInCategory)(-2005003),
            (BuiltInCategory)(-2005004),
            (BuiltInCategory)(-2008086),
            (BuiltInCategory)(-2008004),
            (BuiltInCategory)(-2008048),
            (BuiltInCategory)(-2005026),
            (BuiltInCategory)(-2005006),
            (BuiltInCategory)(-2005007),
            (BuiltInCategory)(-2005013),
            (BuiltInCategory)(-2005255),
            (BuiltInCategory)(-2005254),
            (BuiltInCategory)(-2005253),
            (BuiltInCategory)(-2005029),
            (BuiltInCategory)(-2008088),
            (BuiltInCategory)(-2005008),
            (BuiltInCategory)(-2005251),
            (BuiltInCategory)(-2003410),
            (BuiltInCategory)(-2003405),
            (BuiltInCategory)(-2005027),
            (BuiltInCategory)(-2008213),
            (BuiltInCategory)(-2008194),
            (BuiltInCategory)(-2008204),
            (BuiltInCategory)(-2008209),
            (BuiltInCategory)(-2005022),
            (BuiltInCategory)(-2005009),
            (BuiltInCategory)(-2008078),
            (BuiltInCategory)(-2005017),
            (BuiltInCategory)(-2000270),
            (BuiltInCategory)(-2008056),
            (BuiltInCategory)(-2008060),
            (BuiltInCategory)(-2008155),
            (BuiltInCategory)(-2008047),
            (BuiltInCategory)(-2005021),
            (BuiltInCategory)(-2005010),
            (BuiltInCategory)(-2005250),
            (BuiltInCategory)(-2001269),
            (BuiltInCategory)(-2001267),
            (BuiltInCategory)(-2000133),
            (BuiltInCategory)(-2006080),
            (BuiltInCategory)(-2000266),
            (BuiltInCategory)(-2000480),
            (BuiltInCategory)(-2008080),
            (BuiltInCategory)(-2005016),
            (BuiltInCategory)(-2000485),
            (BuiltInCategory)(-2005014),
            (BuiltInCategory)(-2008100),
            (BuiltInCategory)(-2000941),
            (BuiltInCategory)(-2000940),
            (BuiltInCategory)(-2000942),
            (BuiltInCategory)(-2005023),
            (BuiltInCategory)(-2009021),
            (BuiltInCategory)(-2005130),
            (BuiltInCategory)(-2005018),
            (BuiltInCategory)(-2009040),
            (BuiltInCategory)(-2009022),
            (BuiltInCategory)(-2005019),
            (BuiltInCategory)(-2005015),
            (BuiltInCategory)(-2009011),
            (BuiltInCategory)(-2009020),
            (BuiltInCategory)(-2009061),
            (BuiltInCategory)(-2001355),
            (BuiltInCategory)(-2005030),
            (BuiltInCategory)(-2008076),
            (BuiltInCategory)(-2005011),
            (BuiltInCategory)(-2008057),
            (BuiltInCategory)(-2000450),
            (BuiltInCategory)(-2008115),
        };
        /// <summary>
        /// Joins the three sets into one list in order: generic first, then the other annotations,
        /// then tags. Concat does not remove a category that appears in more than one set.
        /// </summary>
        internal static List<BuiltInCategory> AnnotationCategories = GenericAnnotationCategories?.Concat(OtherAnnotationCategories)?.Concat(TagCategories)?.ToList();
        /// <summary>
        /// Returns the first element whose location line runs parallel to at least one grid, or
        /// null when none does, including when the grid list is empty.
        /// </summary>
        internal static Element getFirstElementParallelToGrid(List<Grid> _grids, IEnumerable<Element> elements)
        {
            // Horizontal plane through the origin, passed to DirectionInPlane for the element's
            // line direction before the parallel test.
            var plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);

            // Per-element test: true as soon as one grid matches, so later grids are not checked.
            var isParallelToAnyGrid = new Func<Element, bool>(element =>
                _grids.Any(x =>
                {
                    // Elements without a line location give null here, and the null-coalescing
                    // below then treats them as not parallel.
                    var line = element.GetLocationCurveLine();
                    // The tolerance passed is π/180, one degree in radians; a grid whose curve is
                    // not a Line passes a null direction.
                    return line?.Direction.DirectionInPlane(plane).IsParallelTo(
                        (x.Curve as Line)?.Direction,
                        Math.PI / 180
                    ) ?? false;
                })
            );

            // Keeps the order of the input sequence, so the result depends on how callers order
            // the elements.
            return elements.FirstOrDefault(p => isParallelToAnyGrid(p));
        }

        /// <summary>
        /// Returns up to two new instances, the one for the parallel grid first and the one for the
        /// perpendicular grid second; returns an empty list when there are no grids, no parallel
        /// grid, or no reference point for the element's type and shape.
        /// </summary>
        internal static List<FamilyInstance> AddDimensionToGrids(List<Grid> grids, Autodesk.Revit.DB.View view, Element element, FamilySymbol symbol)
        {
            var newInstances = new List<FamilyInstance>();
            if (grids.Count == 0)
            {
                return newInstances;
            }

            // Curve-type connectors are dropped so that only end connectors set the run line.
            // First below needs at least one left, or it throws.
            var connectors = Connectors.GetConnectorsSortedById(element, true).Where(p => p.ConnectorType != ConnectorType.Curve).ToList();

            XYZ firstConnectorCoordinate = connectors.First().Origin;
            // The last connector's X and Y are paired with the first connector's Z, so the run
            // line is horizontal at the first connector's height.
            XYZ secondConnectorCoordinate = new XYZ(connectors.Last().Origin.X, connectors.Last().Origin.Y, connectors.First().Origin.Z);

            Line line = null;

            // When both ends coincide in plan, for example a vertical run, there is no horizontal
            // direction to use, so the first grid's direction is borrowed to give a one-unit line
            // from the first connector.
            if (firstConnectorCoordinate.DistanceTo(secondConnectorCoordinate) <= element.Document.Application.ShortCurveTolerance)
            {
                var direction = (grids.FirstOrDefault()?.Curve as Line)?.Direction;
                line = Line.CreateBound(firstConnectorCoordinate, firstConnectorCoordinate.Add(direction));
            }
            else
            {
                line = Line.CreateBound(firstConnectorCoordinate, secondConnectorCoordinate);
            }

            // The line's origin and direction are the search inputs; a null result means no grid
            // runs parallel to the element.
            var closestParallelGrid = DimensionHelpers.GetClosestParallelGrid(grids, line.Origin, line.Direction);

            if (closestParallelGrid == null)
            {
                return newInstances;
            }

            // A grid line's Origin is its start point, used as the target when looking for the
            // nearest point on the element.
            XYZ closestGridOrigin = (closestParallelGrid.Curve as Line).Origin;
            XYZ closestElementCoord = null;
            // Shape is read from the first connector only and decides which reference point is
            // taken below.
            Connector connector = connectors.FirstOrDefault();

            // Rectangular fabrication duct uses its closest point to the grid start; round and
            // oval duct use the start of the location line. Any other shape leaves the point null.
            if (element is FabricationPart && element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationDuctwork)
            {
                if (connector.Shape == ConnectorProfileType.Rectangular)
                {
                    closestElementCoord = (element as FabricationPart).GetClosestPoint(closestGridOrigin).Coord;
                }
                else if (connector.Shape == ConnectorProfileType.Round || connector.Shape == ConnectorProfileType.Oval)
                {
                    closestElementCoord = ((element.Location as LocationCurve)?.Curve as Line).Origin;
                }
            }
            else if (element is FabricationPart && element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationPipework)
            {
                // Fabrication pipe always uses the start point of its location line, whatever its
                // shape.
                closestElementCoord = ((element.Location as LocationCurve)?.Curve as Line).Origin;
            }
            else
            {
                // For other elements only MEPCurves get a point: rectangular ones use the start of
                // the edge parallel to the run nearest the grid, round and oval ones the location
                // line start.
                var mepCurve = element as MEPCurve;
                if (mepCurve != null)
                {
                    if (connector.Shape == ConnectorProfileType.Rectangular)
                    {
                        closestElementCoord = mepCurve.GetClosestParallelEdge(closestGridOrigin, line.Direction).AsCurve()?.GetEndPoint(0);
                    }
                    else if (connector.Shape == ConnectorProfileType.Round || connector.Shape == ConnectorProfileType.Oval)
                    {
                        closestElementCoord = ((element.Location as LocationCurve)?.Curve as Line).Origin;
                    }
                }
            }

            if (closestElementCoord == null)
            {
                return newInstances;
            }

            // The run direction is crossed with Z to get its plan perpendicular, e.g. (1,0,0) ×
            // (0,0,1) = (0,-1,0). A vertical direction would cross Z to zero, so X is used in that
            // case.
            var directionMep = line.Direction;
            XYZ perpendicularToDirectionMep = null;
            if (directionMep.IsAlmostEqualTo(XYZ.BasisZ, view.Document.Application.AngleTolerance) || directionMep.IsAlmostEqualTo(XYZ.BasisZ.Negate(), view.Document.Application.AngleTolerance))
            {
                perpendicularToDirectionMep = directionMep.CrossProduct(XYZ.BasisX);
            }
            else
            {
                perpendicularToDirectionMep = directionMep.CrossProduct(XYZ.BasisZ);
            }
            // Same grid search as above, but along the perpendicular, to find the grid crossing
            // the run.
            var closestPerpendicularGrid = DimensionHelpers.GetClosestParallelGrid(grids, line.Origin, perpendicularToDirectionMep);

            // Both instances use the same reference point, so the two dimensions start from one
            // spot on the element.
            var parallelToGridInstance = addDimensionToGrid(view, symbol, closestElementCoord, closestParallelGrid);
            newInstances.Add(parallelToGridInstance);

            var perpendicularToGridInstance = addDimensionToGrid(view, symbol, closestElementCoord, closestPerpendicularGrid);
            newInstances.Add(perpendicularToGridInstance);

            return newInstances;
        }

        /// <summary>
        /// Creates one view-specific annotation instance at the element point, turns it about the
        /// vertical axis through that point toward the grid, and fills its grid parameters.
        /// </summary>
        private static FamilyInstance addDimensionToGrid(Autodesk.Revit.DB.View view, FamilySymbol symbol, XYZ closestElementCoord, Grid closestParallelGrid)
        {
            var instance = view.Document.Create.NewFamilyInstance(closestElementCoord, symbol, view);
            // Extends the grid 1000 internal units each way from its start so the projection below
            // lands on the grid's line rather than stopping at its ends.
            var gridLine = Line.CreateBound(((Line)closestParallelGrid.Curve).Origin.Add(((Line)closestParallelGrid.Curve).Direction.Multiply(-1000)), ((Line)closestParallelGrid.Curve).Origin.Add(((Line)closestParallelGrid.Curve).Direction.Multiply(1000)));
            // Vector from the element point to its foot on the grid line, i.e. pointing toward the
            // grid.
            var perpendicularBetweenEleAndGrid = gridLine.Project(closestElementCoord).XYZPoint.Subtract(closestElementCoord);
            bool rightSide = false;
            double rotateRadians = 0;
            // Only the horizontal part of the element-to-grid direction is kept, so a grid and
            // point at different heights still give a plan angle; a point on the grid in plan has
            // no such direction, so the grid's plan normal is taken instead.
            var v = perpendicularBetweenEleAndGrid.Subtract(new XYZ(0, 0, perpendicularBetweenEleAndGrid.Z));
            v = v.GetLength() > view.Document.Application.ShortCurveTolerance ? v.Normalize() : gridLine.Direction.CrossProduct(XYZ.BasisZ);
            // Plan angle of that vector measured counter-clockwise from +X about Z; a negative
            // result is wrapped into the 0 to 2π range by adding 2π.
            double angleBetweenTwoVecFromX = XYZ.BasisX.AngleOnPlaneTo(v, XYZ.BasisZ);
            if (angleBetweenTwoVecFromX < 0)
            {
                angleBetweenTwoVecFromX = 2 * Math.PI + angleBetweenTwoVecFromX;
            }
            // Lifting the point to the grid's height makes the stored distance the plan offset:
            // grid along Y through x=0 at z=0, point (5,3,10) → (5,3,0) → distance 5.
            var closestElementOnGrid = new XYZ(closestElementCoord.X, closestElementCoord.Y, gridLine.Origin.Z);
            var dist = gridLine.Distance(closestElementOnGrid);
            // Each parameter lookup may return null when the family lacks it, and the
            // null-conditional Set then skips writing that value.
            var param = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(BradeLia.Data.KeyDefs.BIMPro.FpDistanceToGrid, instance);
            param?.Set(dist);
            // The branches send every angle into one of two results. When the vector has
            // non-negative X (angle in [0, π/2] or above 3π/2), the instance turns by that angle
            // and the grid is flagged on the right. Otherwise it turns by the angle of the
            // reversed vector and the flag is false. Exactly 90° counts as right and exactly 270°
            // as left.
            if (Math.Abs(0 - angleBetweenTwoVecFromX) < 1e-9)
            {
                rotateRadians = angleBetweenTwoVecFromX;
                rightSide = true;
            }
            else if (Math.Abs(Math.PI - angleBetweenTwoVecFromX) < 1e-9)
            {

                // Example: the grid lies straight to the left, v = (-1,0,0) at angle π, so the
                // reversed vector (1,0,0) gives a turn of 0 with the grid on the left.
                rotateRadians = XYZ.BasisX.AngleOnPlaneTo(v.Negate(), XYZ.BasisZ);
                rightSide = false;
            }
            else if (Math.Abs(Math.PI / 180 * 90 - angleBetweenTwoVecFromX) < 1e-9)
            {
                rotateRadians = angleBetweenTwoVecFromX;
                rightSide = true;
            }
            else if (Math.Abs(Math.PI / 180 * 270 - angleBetweenTwoVecFromX) < 1e-9)
            {

                // Example: v = (0,-1,0) at 3π/2; the reversed (0,1,0) gives a turn of π/2 and the
                // grid on the left.
                rotateRadians = XYZ.BasisX.AngleOnPlaneTo(v.Negate(), XYZ.BasisZ);
                rightSide = false;
            }
            else if (angleBetweenTwoVecFromX >= 0 && angleBetweenTwoVecFromX <= Math.PI / 2)
            {
                // Example: v = (1,1,0)/√2 at π/4 turns the instance π/4 with the grid on the
                // right.
                rotateRadians = angleBetweenTwoVecFromX;
                rightSide = true;
            }
            else if (angleBetweenTwoVecFromX >= Math.PI / 2 && angleBetweenTwoVecFromX < Math.PI)
            {
                rotateRadians = XYZ.BasisX.AngleOnPlaneTo(v.Negate(), XYZ.BasisZ);
                rightSide = false;
            }
            else if (angleBetweenTwoVecFromX >= Math.PI && angleBetweenTwoVecFromX < Math.PI / 180 * 270)
            {
                rotateRadians = XYZ.BasisX.AngleOnPlaneTo(v.Negate(), XYZ.BasisZ);
                rightSide = false;
            }
            else
            {
                // Angles above 3π/2 point into the positive-X half, so they are used directly, as
                // in the first quadrant.
                rotateRadians = angleBetweenTwoVecFromX;
                rightSide = true;
            }
            // Vertical axis through the insertion point, so rotating does not move the instance.
            var rotateVector = Line.CreateUnbound(closestElementCoord, XYZ.BasisZ);
            instance.Location.Rotate(rotateVector, rotateRadians);
            var grid = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(BradeLia.Data.KeyDefs.BIMPro.FpGridName, instance);
            grid?.Set(closestParallelGrid.Name);
            var rightSideParameter = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(BradeLia.Data.KeyDefs.BIMPro.FpGridOnRightSide, instance);
            // Stored as an integer, 1 for right and 0 for left.
            rightSideParameter?.Set(Convert.ToInt32(rightSide));
            var dimensionToGridViewScale = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(BradeLia.Data.KeyDefs.BIMPro.FpDimensionToGridViewScale, instance);
            // The view's scale is copied onto the instance alongside the other grid values.
            dimensionToGridViewScale?.Set(view.Scale);

            return instance;
        }

        /// <summary>
        /// Projects each coordinate onto the sketchable view's plane, returning a new list of the
        /// same length and order; an empty input gives an empty list.
        /// </summary>
        internal static List<XYZ> TranslateCoordsToView(SketchableView_Revit sketchableView, IEnumerable<XYZ> coordinates)
        {
            var translatedCoords = new List<XYZ>();
            foreach (var coord in coordinates)
            {
                var projectedCoord = ViewUtils.ProjectOnto(sketchableView.Plane, coord);
                translatedCoords.Add(projectedCoord);
            }
            return translatedCoords;
        }

    }

}
