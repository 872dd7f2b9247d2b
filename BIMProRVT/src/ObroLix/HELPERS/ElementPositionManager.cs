/*
 * Computes nine annotation anchor points for one element as seen in one view: four corners, four
 * edge midpoints and a center. They are stored in a dictionary keyed by AnnotationPositionType.
 * The constructor picks the geometry: a straight line taken from the element's location curve or
 * from a straight fabrication part's two connectors, and otherwise the element's bounding box in
 * the view. Line-based elements go to a 3D or 2D builder that projects the line onto a plane,
 * orders its two ends, and offsets points sideways by half the element's width plus a fixed shift.
 * GetPosition reads from the finished dictionary, and a separate selection filter admits only
 * assembly elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ViewFrames;
using ViewFrames_Revit.Views;
using BradeLia;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities; using BradeLia.Revit.VectorMath;
using ViewUtils = ViewFrames_Revit.Views.ViewUtils;
namespace ObroLix.HELPERS
{
    /// <summary>
    /// Holds one element, the view it is measured in, and the positions derived from them; all
    /// positions are computed once, inside the constructor.
    /// </summary>
    internal class ElementPositionManager

    {
        /// <summary>
        /// Shift along the line's own direction; at 0 it makes directionRight the zero vector, so
        /// every "- directionRight" step below leaves its point unchanged.
        /// </summary>
        private const double _rightOffset = 0;
        /// <summary>
        /// Shift applied to every line-based point, center included, along the sideways direction;
        /// it is added on top of the half-width offset of the top and bottom rows.
        /// </summary>
        private const double _upOffset = 0.25; 
        /// <summary>
        /// Serves as a distance, to decide that two projected end points coincide, and as a
        /// direction tolerance, to decide that a line is vertical.
        /// </summary>
        private const double _pointTolerance = 0.0026041667;
        /// <summary>
        /// Looser tolerance used only to pick which axis line the projected end points are sorted
        /// along.
        /// </summary>
        private const double _axisTolerance = 0.24999999990000002;
        /// <summary>
        /// Used only in the 2D builder to detect a sideways direction that came out (nearly) zero.
        /// </summary>
        private const double _directionTolerance = 0.0001;

        internal Element Element { get; private set; }
        private View _view { get; }
        /// <summary>
        /// Filled by one of the builders; it stays null if construction fails before a builder
        /// assigns it.
        /// </summary>
        internal Dictionary<AnnotationPositionType, XYZ> PlacementTypePositions { get; set; }

        public ElementPositionManager(Element element, View view)
        {
            Element = element;
            _view = view;

            // Any failure while computing positions is logged and swallowed, so the constructor
            // never throws and callers must cope with PlacementTypePositions being null.
            try
            {
                setPlacementPositions();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void setPlacementPositions()
        {
            Line elementLine = null;
            // Line-based elements such as pipes carry a LocationCurve; only a straight Line is
            // kept, and other curve types leave elementLine null.
            var loc = Element.Location as LocationCurve;
            if (loc != null)
            {
                elementLine = loc.Curve as Line;
            }
            else
            {
                var fab = this.Element as FabricationPart;
                var IsStraight = fab != null && fab.IsAStraight();
                if (IsStraight)
                {
                    // A straight fabrication part is reduced to a line only when it has exactly
                    // two connectors; any other count falls back to its bounding box.
                    var connectors = fab.GetConnectorsSortedById(true);
                    if (connectors == null || connectors.Count != 2)
                    {
                        var boundingBox = Element.get_BoundingBox(_view);
                        if (boundingBox == null)
                            throw new Exception("Bounding Box for element could not be found: " + Element.Id);

                        // The bounding-box builder sets PlacementTypePositions itself, so the
                        // method returns here and skips the width logic below.
                        setPlacementPositions(_view, boundingBox);

                        return;
                    }
                    else
                    {
                        // The line runs from the lower-id connector's origin to the higher-id one,
                        // because the list is sorted by id.
                        elementLine = Line.CreateBound(connectors.First().Origin, connectors.Last().Origin);
                    }

                }
                else
                {
                    // Every element that is neither curve-located nor a straight fabrication part
                    // ends up here. A view with no bounding box for it throws, and the constructor
                    // logs the exception.
                    var boundingBox = Element.get_BoundingBox(_view);
                    if (boundingBox == null)
                        throw new Exception("Bounding Box for element could not be found: " + Element.Id);

                    setPlacementPositions(_view, boundingBox);
                    return;
                }

            }
            // Holds half the element's size across its run; the top and bottom rows are offset
            // from the axis by this amount, and it stays 0 for shapes not handled below.
            double width = 0.0;
            if (Element is Pipe)
            {
                width = (Element as Pipe).Diameter / 2;
            }
            else if (Element is FabricationPart)
            {
                var fabpart = Element as FabricationPart;

                
                if (fabpart.CategoryEquals(BuiltInCategory.OST_FabricationHangers))
                {
                    // Hangers take half of their main primary width property; a missing or
                    // non-double value counts as 0.
                    width = (PropDefs.BuiltInRevit.MainPrimaryWidth.GetProperty(Element)?.Value as double? ?? 0.0) / 2.0;
                }
                else
                {
                    // Only round profiles, judged from connector 0, get a width (half the
                    // diameter); rectangular and other profiles keep 0.
                    var shape = fabpart.ConnectorManager.Lookup(0).Shape;
                    if (shape == ConnectorProfileType.Round)
                    {
                        width = FabPartUtils.GetDiameter(fabpart) / 2;
                    }
                }


            }

            // The line's own Length is passed along; the builders use it only to extend an unbound
            // line or to spread the ends when the line projects to a single point.
            setPlacementPositions(_view, elementLine, elementLine.Length, width);
        }

        private void setPlacementPositions(View view, BoundingBoxXYZ bBox)
        {
            // Plane through the view origin with the view direction as its normal; the box center
            // is flattened onto it.
            Plane p = PlaneExtensions.CreateByNormalAndOrigin_Safe(view.ViewDirection, view.Origin);

            double width = Math.Abs(bBox.Max.X - bBox.Min.X);
            double depth = Math.Abs(bBox.Max.Y - bBox.Min.Y);
            double height = Math.Abs(bBox.Max.Z - bBox.Min.Z);

            // Projects the box's world extents onto the view axes by weighting each extent with
            // the absolute components of the axis. Example: a 4×2×6 box with right (1,0,0), up
            // (0,0,1) and view direction (0,-1,0) gives dims (4, 6, 2).
            XYZ dims = new XYZ(
                Math.Abs(width * view.RightDirection.X) + Math.Abs(depth * view.RightDirection.Y) + Math.Abs(height * view.RightDirection.Z),
                Math.Abs(width * view.UpDirection.X) + Math.Abs(depth * view.UpDirection.Y) + Math.Abs(height * view.UpDirection.Z),
                Math.Abs(width * view.ViewDirection.X) + Math.Abs(depth * view.ViewDirection.Y) + Math.Abs(height * view.ViewDirection.Z));

            XYZ center = ViewUtils.ProjectOnto(p, bBox.Min.Add(bBox.Max).Divide(2.0));

            // These are half-extents, so continuing the example, up is 3 units along UpDirection
            // and right is 2 units along RightDirection.
            XYZ up = view.UpDirection.Multiply(dims.Y / 2.0);
            XYZ right = view.RightDirection.Multiply(dims.X / 2.0);

            // Corners are the center plus or minus the half-extents, e.g. top-left is center + up
            // - right; no width or shift constants apply in this rectangle.
            XYZ pointTL = center.Add(up).Subtract(right);
            XYZ pointT = center.Add(up);
            XYZ pointTR = center.Add(up).Add(right);
            XYZ pointL = center.Subtract(right);


            XYZ pointR = center.Add(right);
            XYZ pointBL = center.Subtract(up).Subtract(right);
            XYZ pointB = center.Subtract(up);
            XYZ pointBR = center.Subtract(up).Add(right);

            this.PlacementTypePositions = new Dictionary<AnnotationPositionType, XYZ>
            {
                { AnnotationPositionType.TopLeft, pointTL },
                { AnnotationPositionType.Top, pointT },
                { AnnotationPositionType.TopRight, pointTR },
                { AnnotationPositionType.Left, pointL },
                { AnnotationPositionType.Center, center },
                { AnnotationPositionType.Right, pointR },
                { AnnotationPositionType.BottomLeft, pointBL },
                { AnnotationPositionType.Bottom, pointB },
                { AnnotationPositionType.BottomRight, pointBR }
            };


        }

        private void setPlacementPositions(View view, Line alignmentLine, double length, double width)
        {
            // 3D views use world-based planes and axes, while every other view uses its own plane
            // and right, up and view directions.
            var placementPositions = view is View3D
                ? get3DViewPlacementPositions(alignmentLine, length, width)
                : get2DViewPlacementPositions(view, alignmentLine, length, width);

            // All nine keys are always written, so GetPosition never misses a key once this
            // dictionary exists.
            PlacementTypePositions = new Dictionary<AnnotationPositionType, XYZ>
            {
                { AnnotationPositionType.TopLeft, placementPositions.pointTL },
                { AnnotationPositionType.Top, placementPositions.pointT },
                { AnnotationPositionType.TopRight, placementPositions.pointTR },
                { AnnotationPositionType.Left, placementPositions.pointL },
                { AnnotationPositionType.Center, placementPositions.center },
                { AnnotationPositionType.Right, placementPositions.pointR },
                { AnnotationPositionType.BottomLeft, placementPositions.pointBL },
                { AnnotationPositionType.Bottom, placementPositions.pointB },
                { AnnotationPositionType.BottomRight, placementPositions.pointBR }
            };

            // The dictionary is assigned before this check, so a throw here still leaves it
            // populated while the constructor logs the error. With width 0, Top and Bottom equal
            // the shifted center, so this check throws for such elements.
            foreach (var element in PlacementTypePositions)
            {
                if ((element.Key != AnnotationPositionType.Center) && (placementPositions.center.DistanceTo(element.Value) < 0.000000001))
                    throw new Exception("Element Position Manager failed to initialize.");
            }
        }

        private (XYZ center, XYZ pointTL, XYZ pointT, XYZ pointTR, XYZ pointL, XYZ pointR, XYZ pointBL, XYZ pointB,
                XYZ pointBR) get3DViewPlacementPositions(Line alignmentLine, double length, double width)
        {
            Plane p = null;

            // A vertical line would collapse onto a horizontal plane, so it gets a vertical plane
            // through its start point instead, with basis (-Y, Z) and therefore normal -X. Any
            // other line is flattened onto a horizontal plane at its start point's height.
            if (alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisZ, _pointTolerance) || alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate(), _pointTolerance))
            {
                p = Plane.CreateByOriginAndBasis(alignmentLine.GetEndPoint(0), XYZ.BasisY.Negate(), XYZ.BasisZ);
            }
            else
            {
                p = PlaneExtensions.CreateByNormalAndOrigin_Safe(XYZ.BasisZ, alignmentLine.GetEndPoint(0));
            }

            XYZ center = null;
            XYZ pointTR = XYZ.Zero; XYZ pointT = XYZ.Zero; XYZ pointTL = XYZ.Zero;
            XYZ pointR = XYZ.Zero; XYZ pointL = XYZ.Zero; XYZ pointBR = XYZ.Zero;
            XYZ pointBL = XYZ.Zero; XYZ pointB = XYZ.Zero; XYZ pointMaxZ = XYZ.Zero;
            XYZ pointMinZ = XYZ.Zero;

            Line alignmentLineBounded = null;
            // An unbound line is given a start at its origin and an end one length further along
            // its direction.
            if (alignmentLine.IsBound)
            {
                alignmentLineBounded = alignmentLine;
            }
            else
            {
                alignmentLineBounded = Line.CreateBound(
                    alignmentLine.Origin,
                    alignmentLine.Origin.Add(alignmentLine.Direction.Multiply(length)));
            }

            var alignmentLineP1 = alignmentLineBounded.GetEndPoint(0);
            var alignmentLineP2 = alignmentLineBounded.GetEndPoint(1);

            XYZ pointInNormalPlane1 = ViewUtils.ProjectOnto(p, alignmentLineP1);
            XYZ pointInNormalPlane2 = ViewUtils.ProjectOnto(p, alignmentLineP2);

            // The projected ends coincide when the line runs along the plane normal; the real
            // midpoint is then used and the two ends are spread half a length either way along
            // that normal.
            if (pointInNormalPlane1.DistanceTo(pointInNormalPlane2) <= _pointTolerance)
            {
                center = alignmentLineP1.Add(alignmentLineP2).Divide(2.0);

                pointL = pointMinZ = center.Subtract(p.Normal.Negate().Multiply(length / 2.0));
                pointR = pointMaxZ = center.Add(p.Normal.Negate().Multiply(length / 2.0));
            }
            else
            {
                var pointsInNormalPlane = new List<XYZ> { pointInNormalPlane1, pointInNormalPlane2 };

                var normalPlaneXAxis = Line.CreateBound(p.Origin, p.Origin.Add(p.XVec));
                var normalPlaneYAxis = Line.CreateBound(p.Origin, p.Origin.Add(p.YVec));
                var normalPlaneZAxis = Line.CreateBound(p.Origin, p.Origin.Add(XYZ.BasisZ));

                // The projected ends are ordered along a world-based axis line chosen from the
                // line's direction, giving a repeatable left-to-right order. Directions near no
                // axis fall back to the plane's Y axis.
                if (alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisX, _axisTolerance) ||
                    alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisX.Negate(), _axisTolerance))
                {
                    var sortedPointsInNormalPlane = pointsInNormalPlane.SortAlongLine(normalPlaneXAxis).ToList();

                    pointL = pointMinZ = sortedPointsInNormalPlane.First();
                    pointR = pointMaxZ = sortedPointsInNormalPlane.Last();
                }
                else if (alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisY, _axisTolerance) ||
                         alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisY.Negate(), _axisTolerance))
                {
                    var sortedPointsInNormalPlane = pointsInNormalPlane.SortAlongLine(normalPlaneYAxis).ToList();

                    pointL = pointMinZ = sortedPointsInNormalPlane.First();
                    pointR = pointMaxZ = sortedPointsInNormalPlane.Last();
                }
                else if (alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisZ, _pointTolerance) || alignmentLine.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate(), _pointTolerance))
                {
                    var sortedPointsInNormalPlane = pointsInNormalPlane.SortAlongLine(normalPlaneZAxis).ToList();

                    pointL = pointMinZ = sortedPointsInNormalPlane.First();
                    pointR = pointMaxZ = sortedPointsInNormalPlane.Last();
                }
                else
                {
                    var sortedPointsInNormalPlane = pointsInNormalPlane.SortAlongLine(normalPlaneYAxis).ToList();

                    pointL = pointMinZ = sortedPointsInNormalPlane.First();
                    pointR = pointMaxZ = sortedPointsInNormalPlane.Last();
                }
            }

            // The center is the midpoint of the ordered ends, which lie on the plane. Example: a
            // line from (0,0,10) to (10,0,12) projects to (0,0,10) and (10,0,10), giving center
            // (5,0,10).
            center = pointMinZ.Add(pointMaxZ).Divide(2.0);

            pointL = pointMinZ;
            pointR = pointMaxZ;

            var directionLine = Line.CreateBound(pointMinZ, pointMaxZ);

            var pointDirection = XYZ.Zero;
            // Sideways is the horizontal perpendicular Z × direction, or +X when the ends are
            // stacked vertically. It is not normalized, but a level direction line makes it unit
            // length.
            if (directionLine.Direction.IsAlmostEqualTo(XYZ.BasisZ, _pointTolerance) || directionLine.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate(), _pointTolerance))
            {
                pointDirection = XYZ.BasisX;
            }
            else
            {
                pointDirection = XYZ.BasisZ.CrossProduct(directionLine.Direction);
            }

            // Continuing the example, direction (1,0,0) gives pointDirection (0,1,0) and
            // directionUp (0,0.25,0).
            XYZ directionUp = new XYZ(_upOffset * pointDirection.X, _upOffset * pointDirection.Y, _upOffset * pointDirection.Z);
            XYZ directionRight = new XYZ((_rightOffset) * directionLine.Direction.X, (_rightOffset) * directionLine.Direction.Y, (_rightOffset) * directionLine.Direction.Z);

            // With width 0.5, pointT = (5,0.75,10) and pointB = (5,-0.25,10), while the shifted
            // center becomes (5,0.25,10); corners repeat this at pointL and pointR.
            pointT = center
                .Add(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointTL = pointL
                .Add(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointTR = pointR
                .Add(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointB = center
                .Subtract(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointBL = pointL
                .Subtract(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointBR = pointR
                .Subtract(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            // The center, left and right are shifted last, so the offsets above were built from
            // the unshifted center and ends.
            center = center.Add(directionUp).Add(-directionRight);
            pointL = pointL.Add(directionUp).Add(-directionRight);
            pointR = pointR.Add(directionUp).Add(-directionRight);

            return (center, pointTL, pointT, pointTR, pointL, pointR, pointBL, pointB, pointBR);
        }

        private (XYZ center, XYZ pointTL, XYZ pointT, XYZ pointTR, XYZ pointL, XYZ pointR, XYZ pointBL, XYZ pointB,
                XYZ pointBR) get2DViewPlacementPositions(View view, Line alignmentLine, double length, double width)
        {
            // Plane through the view origin, normal to the view direction; the line's ends are
            // flattened onto it before ordering.
            Plane p = PlaneExtensions.CreateByNormalAndOrigin_Safe(view.ViewDirection, view.Origin);

            XYZ pointTL = XYZ.Zero; XYZ pointT = XYZ.Zero; XYZ pointTR = XYZ.Zero;
            XYZ pointL = XYZ.Zero; XYZ pointR = XYZ.Zero; XYZ pointBL = XYZ.Zero;
            XYZ pointBR = XYZ.Zero; XYZ pointB = XYZ.Zero;

            Line alignmentLineBounded = null;
            if (alignmentLine.IsBound)
            {
                alignmentLineBounded = alignmentLine;
            }
            else
            {
                alignmentLineBounded = Line.CreateBound(
                    alignmentLine.Origin,
                    alignmentLine.Origin.Add(alignmentLine.Direction.Multiply(length)));
            }

            var alignmentLineP1 = alignmentLineBounded.GetEndPoint(0);
            var alignmentLineP2 = alignmentLineBounded.GetEndPoint(1);

            var pointInVPlane1 = ViewUtils.ProjectOnto(p, alignmentLineP1);
            var pointInVPlane2 = ViewUtils.ProjectOnto(p, alignmentLineP2);


            // The ends coincide when the line runs along the view direction, such as a vertical
            // pipe in a plan. The real midpoint is then used, and left and right are placed half a
            // length either way along the view direction.
            if (pointInVPlane1.DistanceTo(pointInVPlane2) <= _pointTolerance)
            {
                var vPlaneCenter = alignmentLineP1.Add(alignmentLineP2).Divide(2.0);

                pointL = vPlaneCenter.Subtract(view.ViewDirection.Multiply(length / 2.0));
                pointR = vPlaneCenter.Add(view.ViewDirection.Multiply(length / 2.0));
            }
            else
            {
                var pointsInVPlane = new List<XYZ> { pointInVPlane1, pointInVPlane2 };

                var vPlaneXAxis = Line.CreateBound(view.Origin, view.Origin.Add(view.RightDirection));
                var vPlaneYAxis = Line.CreateBound(view.Origin, view.Origin.Add(view.UpDirection));

                // Lines near the right direction are ordered along the view's right axis; all
                // other lines, including those near up, are ordered along the up axis.
                if (alignmentLine.Direction.IsAlmostEqualTo(view.RightDirection, _axisTolerance) ||
                    alignmentLine.Direction.IsAlmostEqualTo(view.RightDirection.Negate(), _axisTolerance))
                {
                    var sortedPointsInVPlane = pointsInVPlane.SortAlongLine(vPlaneXAxis).ToList();

                    pointL = sortedPointsInVPlane.First();
                    pointR = sortedPointsInVPlane.Last();
                }
                else if (alignmentLine.Direction.IsAlmostEqualTo(view.UpDirection, _axisTolerance) ||
                         alignmentLine.Direction.IsAlmostEqualTo(view.UpDirection.Negate(), _axisTolerance))
                {
                    var sortedPointsInVPlane = pointsInVPlane.SortAlongLine(vPlaneYAxis).ToList();

                    pointL = sortedPointsInVPlane.First();
                    pointR = sortedPointsInVPlane.Last();
                }
                else
                {
                    var sortedPointsInVPlane = pointsInVPlane.SortAlongLine(vPlaneYAxis).ToList();

                    pointL = sortedPointsInVPlane.First();
                    pointR = sortedPointsInVPlane.Last();
                }
            }

            // Example: in a plan with origin (0,0,0), view direction (0,0,1) and up (0,1,0), a
            // line from (2,3,5) to (2,9,5) projects to (2,3,0) and (2,9,0), giving center (2,6,0).
            var center = pointL.Add(pointR).Divide(2.0);

            var directionLine = Line.CreateBound(pointL, pointR);

            var pointDirection = XYZ.Zero;

            if (view is View3D)
            {
                pointDirection = XYZ.BasisZ.CrossProduct(directionLine.Direction);
            }
            else
            {
                // Sideways lies in the view plane, perpendicular to the line; in the example
                // (0,0,1) × (0,1,0) = (-1,0,0).
                pointDirection = view.ViewDirection.CrossProduct(directionLine.Direction);
            }

            pointDirection = pointDirection.Normalize();



            // When the line runs along the view direction, the cross product above is (nearly)
            // zero, so sideways is rebuilt from the up direction instead.
            if (pointDirection.IsAlmostEqualTo(XYZ.Zero, _directionTolerance))
            {
                pointDirection = view.UpDirection.CrossProduct(directionLine.Direction);
            }

            XYZ directionUp = new XYZ(_upOffset * pointDirection.X, _upOffset * pointDirection.Y, _upOffset * pointDirection.Z);
            XYZ directionRight = new XYZ((_rightOffset) * directionLine.Direction.X, (_rightOffset) * directionLine.Direction.Y, (_rightOffset) * directionLine.Direction.Z);

            // With width 0.25 in the example, pointT = (1.5,6,0) and pointB = (2,6,0), and the
            // shifted center is (1.75,6,0); when width equals _upOffset, the bottom row lands on
            // the line's axis.
            pointT = center
                .Add(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointTL = pointL
                .Add(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointTR = pointR
                .Add(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointB = center
                .Subtract(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointBL = pointL
                .Subtract(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            pointBR = pointR
                .Subtract(new XYZ(pointDirection.X * width, pointDirection.Y * width, pointDirection.Z * width))
                .Add(directionUp)
                .Add(-directionRight);

            // As in the 3D builder, the center and the two ends are shifted only after the other
            // points were built from their unshifted values.
            center = center.Add(directionUp).Add(-directionRight);
            pointL = pointL.Add(directionUp).Add(-directionRight);
            pointR = pointR.Add(directionUp).Add(-directionRight);

            return (center, pointTL, pointT, pointTR, pointL, pointR, pointBL, pointB, pointBR);
        }
    }

    internal static class ElementPositionManagerExtentions
    {
        /// <summary>
        /// Plain dictionary lookup with no fallback; it throws if the constructor failed before
        /// PlacementTypePositions was set.
        /// </summary>
        public static XYZ GetPosition(this ElementPositionManager elementPositionManager,
            AnnotationPositionType positionType)
        {
            return elementPositionManager.PlacementTypePositions[positionType];
        }
    }

    /// <summary>
    /// Selection filter that lets the user pick only elements in the Assemblies category.
    /// </summary>
    internal class AssemblyInstanceElementFilter : ISelectionFilter
    {
        internal AssemblyInstanceElementFilter() { }

        public bool AllowElement(Element elem)
        {
            // Elements without a category are rejected before the category is read.
            if (elem.Category == null) return false;
            return (BuiltInCategory)elem.Category.BuiltInCategory == BuiltInCategory.OST_Assemblies;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Every reference is accepted, so filtering happens only at the element level.
            return true;
        }
    }

}
