/*
 * Builds Revit dimension definitions between a rectangular duct tap and the straight duct it sits
 * on. The constructor picks one straight and one tap from the supplied elements, ranks their
 * connectors by distance to each other's centres, and pre-sorts the straight's geometry points
 * along three directions. getEmptyDimensionDefinitions offers three cases, one for 3D views and
 * two for 2D views, each holding delegates for references, plane and text direction, and only
 * cases whose condition holds are returned. The Define overrides then evaluate those delegates on
 * each case, so the connector fields must be set before any case runs.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using Dimensions.Common.Interfaces;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    class DimensionBuilder_RectangularDuctTap_Revit : Dimensions.Engine.DimensionBuilders.IDimensionBuilder_RectangularDuctTap
    {
        /// <summary>
        /// Tap connector closest to the straight's centre; the outer one below is the furthest.
        /// With a single tap connector both fields hold the same connector.
        /// </summary>
        private ConnectorData_Revit TapInnerConnector;
        private ConnectorData_Revit TapOuterConnector;
        /// <summary>
        /// Straight connectors ranked by distance to the tap's centre: the closest is the end the X
        /// dimension starts from, and the furthest is the optional far end.
        /// </summary>
        private ConnectorData_Revit StraightClosestConnector;
        private ConnectorData_Revit StraightFurthestConnector;
        /// <summary>
        /// The straight's geometry points, each list ordered by signed distance from the straight's
        /// centre along one direction; the Y-direction references take their extremes with First
        /// and Last.
        /// </summary>
        private List<XYZ> StraightPointsSortedTopToBottom;
        private List<XYZ> StraightPointsSortedFrontToBack;
        private List<XYZ> StraightPointsSortedTapYDiection;
        private bool _dimensionYDirectionForTapsOnCenterLine;
        private List<tapDimensionBuildCase> dimensionBuildCiterias;
        private BIMProElement_Revit Straight { get; }
        private BIMProElement_Revit Tap { get; }
        /// <summary>
        /// True only when both the straight and the tap expose at least one dimensionable
        /// reference; a null element or null reference list gives false.
        /// </summary>
        private bool _isValid
        {
            get
            {
                if (Straight?.DimensionableReferences != null && Straight.DimensionableReferences.Count() > 0)
                {
                    if (Tap?.DimensionableReferences != null)
                    {
                        return Tap.DimensionableReferences.Count() > 0;
                    }
                }
                return false;
            }
        }
        private bool _dimensionToBothEnds => Rule.StraightEndToDimension == Dimensions.Common.Enumerations.DimensionedEndOfStraight.BothEnds;
        /// <summary>
        /// Cross product of the tap's outward direction and the straight's direction, so it is
        /// perpendicular to both. If the two are parallel the result is the zero vector.
        /// </summary>
        private XYZ TapYDirection => TapOuterConnector.Direction.CrossProduct(StraightClosestConnector.Direction);
        /// <summary>
        /// The Y offset counts as present when the inner tap connector and the near straight
        /// connector are apart along TapYDirection after rounding to three decimals, e.g. 0.0004
        /// rounds to 0 and gives false unless the centre-line flag is set.
        /// </summary>
        private bool _isYDirectionDimensionNeeded => _dimensionYDirectionForTapsOnCenterLine || Math.Round(TapInnerConnector.CoordinateXYZ.DistanceTo(StraightClosestConnector.CoordinateXYZ, TapYDirection), 3) != 0;

        public DimensionBuilder_RectangularDuctTap_Revit(IEnumerable<BIMProElement_Revit> elementsToDimension, Dimensions.IDimensionRule rule, SketchableView sketchableView, BIMProElementPool elementPool) : base(elementsToDimension, rule, sketchableView, elementPool)
        {
            string exceptionMessage = "List of elements passed to Tap Dimension Builder must contain exactly one tap and one straight.";
            // A wrong element count is logged here. With no tap or no straight, construction
            // stops with an ArgumentException.
            if (_elementsToDimension.Count(x => x.IsStraight) != 1 || _elementsToDimension.Count(x => x.IsTap
            || x.IsAngledTap) != 1)
            {
                Log.Instance.Error("Invalid Elements: " + exceptionMessage);
            }

            // FirstOrDefault keeps going when the log above reports extra elements, so with two
            // straights the first one found is used.
            Straight = _elementsToDimension.OfType<BIMProElement_Revit>().FirstOrDefault(x => x.IsStraight);
            Tap = _elementsToDimension.OfType<BIMProElement_Revit>().FirstOrDefault(x => x.IsTap || x.IsAngledTap);
            if (Straight == null || Tap == null)
            {
                throw new ArgumentException(exceptionMessage, nameof(elementsToDimension));
            }

            // -- Connectors
            var _sortedTapConnectors = Tap.ConnectorDatas_Revit.OrderBy(x => x.CoordinateXYZ.DistanceTo(Straight.CenterXYZ));
            TapInnerConnector = _sortedTapConnectors.FirstOrDefault();
            TapOuterConnector = _sortedTapConnectors.LastOrDefault();

            var _sortedStraightConnectors = Straight.ConnectorDatas_Revit.OrderBy(x => x.CoordinateXYZ.DistanceTo(Tap.CenterXYZ));
            StraightClosestConnector = _sortedStraightConnectors.FirstOrDefault();
            StraightFurthestConnector = _sortedStraightConnectors.LastOrDefault();

            // -- Points
            var straightPoints = GeometryUtils_4_4_2_2.GetPoints(Straight.Element);

            // Each sort measures along a negated basis direction, so the list order runs opposite
            // to that basis direction. TapYDirection is used in the third sort, which is why the
            // connector fields are assigned above first.
            StraightPointsSortedTopToBottom = Straight.CenterXYZ.SortPointsByDistanceTo_Signed(
                direction: Straight.Basis.UpwardDirection.AsXYZ().Negate(),
                straightPoints.Select(x => x.Coord)).ToList();

            StraightPointsSortedFrontToBack = Straight.CenterXYZ.SortPointsByDistanceTo_Signed(
                direction: Straight.Basis.OutwardDirection.AsXYZ().Negate(),
                straightPoints.Select(x => x.Coord)).ToList();

            StraightPointsSortedTapYDiection = Straight.CenterXYZ.SortPointsByDistanceTo_Signed(
                direction: TapYDirection,
                straightPoints.Select(x => x.Coord)).ToList();
        }

        protected override List<Dimensions.DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            // Evaluates every case's condition now, so the view fields and connectors must already
            // be valid; the result keeps the cases' order.
            return getEmptyDimensionDefinitions().OfType<tapDimensionBuildCase>().Where(x => x.condition()).OfType<Dimensions.DimensionDefinition>().ToList();
        }

        protected List<DimensionDefinition_Revit> getEmptyDimensionDefinitions()
        {
            // Every case dimensions the tap, starts with an empty reference list and fills it
            // later through its getReferences delegate.
            return new List<DimensionDefinition_Revit>
            {
                new tapDimensionBuildCase(Tap, new List<DimensionableReference_Revit>(), this.SketchableView)
                {
                    description = "3D View, Straight Connector to Tap (X-Direction)",
                    condition = () => this._is3dView,
                    getReferences = () =>
                    {
                        // In 3D the far straight end is included only when the rule asks for both
                        // ends.
                        return getReferences_XDirection(_dimensionToBothEnds);
                    },
                    getPlane = () => getPlane_ThroughTapCenterLine_XDirection(),
                    getDirection = () => StraightClosestConnector.Direction
                },
                new tapDimensionBuildCase(Tap, new List<DimensionableReference_Revit>(), this.SketchableView)
                {
                    description = "Tap Face View, Straight Connector to Tap (X-Direction)",
                    condition = () => this._is2dView && _viewDirection.AsXYZ().IsParallelTo(TapOuterConnector.Direction),
                    getPlane = () => _viewPlane.AsRevitPlane(),
                    getReferences = () =>
                    {
                        // In the tap face view the far end of the straight is always included,
                        // whatever the rule says.
                        bool includeFurthestEnd = true;
                        return getReferences_XDirection(includeFurthestEnd);
                    },
                    getDirection = () => StraightClosestConnector.Direction
                },
                new tapDimensionBuildCase(Tap, new List<DimensionableReference_Revit>(), this.SketchableView)
                {
                    description = "Tap Profile View, Straight Connector to Tap (X-Direction)",
                    condition = () => this._is2dView && _viewDirection.AsXYZ().IsOrthogonalTo(TapOuterConnector.Direction) && !_viewDirection.AsXYZ().IsParallelTo(StraightClosestConnector.Direction),
                    getPlane = () => _viewPlane.AsRevitPlane(),
                    getReferences = () =>
                    {
                        return getReferences_XDirection(_dimensionToBothEnds);
                    },
                    getDirection = () => StraightClosestConnector.Direction
                },
            };
        }

        /// <summary>
        /// These overloads narrow the definition with as at each step; they expect the cases built
        /// by getEmptyDimensionDefinitions, since any other type reaches the last overload as null.
        /// </summary>
        protected override void DefineDimensionableReferences(Dimensions.DimensionDefinition definition)
        {
            DefineDimensionableReferences(definition as DimensionDefinition_Revit);
        }

        protected void DefineDimensionableReferences(DimensionDefinition_Revit definition)
        {
            DefineDimensionableReferences(definition as tapDimensionBuildCase);
        }

        private void DefineDimensionableReferences(tapDimensionBuildCase definition)
        {
            definition.DimensionedElement = Tap;
            // The list order from getReferences is taken as left to right: straight end, tap, then
            // the optional far end.
            definition.LeftToRightReferences = definition.getReferences();
        }

        protected override void DefinePlane(Dimensions.DimensionDefinition definition)
        {
            DefinePlane(definition as DimensionDefinition_Revit);
        }

        protected void DefinePlane(DimensionDefinition_Revit definition)
        {
            DefinePlane(definition as tapDimensionBuildCase);
        }

        private void DefinePlane(tapDimensionBuildCase definition)
        {
            definition.Plane = definition.getPlane();
        }

        protected override void DefineTextLine(Dimensions.DimensionDefinition definition)
        {
            DefineTextLine(definition as tapDimensionBuildCase);
        }

        private void DefineTextLine(tapDimensionBuildCase definition)
        {
            // The text line runs through the tap's open end, parallel to the direction the case
            // returns, which for every case is the straight's direction.
            definition.TextLine = Line.CreateUnbound(TapOuterConnector.CoordinateXYZ, definition.getDirection());
        }

        private Plane getPlane_ThroughTapCenterLine_XDirection()
        {
            // Using TapYDirection as normal gives the plane that contains both the tap axis and
            // the straight axis, passing through the tap centre.
            return BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(TapYDirection, Tap.CenterXYZ);
        }
        private Plane getPlane_ThroughTapCenterLine_YDirection()
        {
            // Plane normal to the straight's direction through the tap centre, i.e. a
            // cross-section of the straight at the tap.
            return BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(StraightClosestConnector.Direction, Tap.CenterXYZ);
        }

        /// <summary>
        /// Builds the chain near straight end, tap end, and optionally the far straight end; the
        /// straight reference type depends on the tap reference type.
        /// </summary>
        private List<DimensionableReference_Revit> getReferences_XDirection(bool includeFurthestEnd)
        {
            var tapReference = getTapReference();
            DimensionableReference_Revit straightReference = getStraightReference(StraightClosestConnector.CoordinateXYZ, tapReference);

            var result = new List<DimensionableReference_Revit>
                {
                    straightReference,
                    tapReference,
                };

            if (includeFurthestEnd)
            {
                result.Add(getReference_Point(Straight, StraightFurthestConnector.CoordinateXYZ));
            }

            return result;
        }

        private List<DimensionableReference_Revit> getReferences_YDirection(bool includeFurthestEnd)
        {
            // A Y direction within the 0.001 tolerance of vertical uses the top-to-bottom points,
            // any other uses the front-to-back ones.
            var upOrDown = TapYDirection.IsParallelTo(XYZ.BasisZ, .001);
            var sortedStraightPoints = upOrDown ? StraightPointsSortedTopToBottom : StraightPointsSortedFrontToBack;

            var tapReference = getTapReference();
            // Last and First pick the two extreme points of the chosen sort; Last throws if the
            // straight yielded no points.
            DimensionableReference_Revit straightReference = getStraightReference(sortedStraightPoints.Last(), tapReference);

            var result = new List<DimensionableReference_Revit>
                {
                    straightReference,
                    tapReference,
                };

            if (includeFurthestEnd)
            {
                result.Add(getReference_Point(Straight, sortedStraightPoints.First()));
            }

            return result;
        }

        private DimensionableReference_Revit getStraightReference(XYZ coord, DimensionableReference_Revit tapReference)
        {
            // Pairs the references: a line on the tap is matched with a point on the straight, and
            // a point on the tap with a planar face of the straight.
            if (tapReference.GeometryObjectType != GeometryObjectTypes.Point)
            {
                return getReference_Point(Straight, coord);
            }
            else
            {
                return getReference_Plane(Straight, coord);
            }
        }

        private DimensionableReference_Revit getTapReference()
        {
            // The tap line ending at its outer connector is compared with the straight's location
            // line; a straight whose location curve isn't a Line gives null here and so a point
            // reference.
            Line tapLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(Tap.Element, TapOuterConnector.CoordinateXYZ, false);
            Line straightLine = (Straight?.Element.Location as LocationCurve)?.Curve as Line;

            // Only a tap at right angles to the straight gets a line reference; angled taps, or a
            // missing line on either side, fall back to a point at the tap's open end.
            if (tapLine != null && straightLine != null && tapLine.Direction.IsOrthogonalTo(straightLine.Direction))
            {
                return getReference_Line(Tap, TapOuterConnector.CoordinateXYZ);
            }
            else
            {
                return getReference_Point(Tap, TapOuterConnector.CoordinateXYZ);
            }
        }

        private DimensionableReference_Revit getReference_Line(BIMProElement_Revit element , XYZ coordinate)
        {
            // Called from getTapReference with the same element and coordinate that just produced
            // a line there.
            var line = GeometryUtils_4_4_2_2.GetLineByEndCoord(element.Element, coordinate, false);

            return new DimensionableReference_Revit(element)
            {
                GeometryObjectType = GeometryObjectTypes.Line,
                GeometryDirection = line.Direction,
                GeometryOrigin = line.Origin,
                Coord = coordinate
            };
        }

        private DimensionableReference_Revit getReference_Plane(BIMProElement_Revit element, XYZ coordinate)
        {
            // The face chosen for the coordinate supplies the normal and origin, so the dimension
            // can measure to that face rather than to the coordinate alone.
            var planarFaceByClosestCoord = GeometryUtils_4_4_2_2.GetFaceByCoord(element.Element, coordinate);

            return new DimensionableReference_Revit(element)
            {
                GeometryObjectType = GeometryObjectTypes.PlanarFace,
                GeometryDirection = planarFaceByClosestCoord.FaceNormal,
                GeometryOrigin = planarFaceByClosestCoord.Origin,
                Coord = coordinate
            };
        }

        private DimensionableReference_Revit getReference_Point(BIMProElement_Revit element, XYZ coordinate)
        {
            // A point reference carries only its coordinate, with no direction or origin.
            return new DimensionableReference_Revit(element)
            {
                GeometryObjectType = GeometryObjectTypes.Point,
                Coord = coordinate
            };
        }

        private DimensionableReference_Revit getReference_Face(BIMProElement_Revit element, XYZ coordinate)
        {
            // Builds the same planar-face reference as getReference_Plane.
            var planarFaceByClosestCoord = GeometryUtils_4_4_2_2.GetFaceByCoord(element.Element, coordinate);

            return new DimensionableReference_Revit(element)
            {
                 GeometryObjectType = GeometryObjectTypes.PlanarFace,
                 GeometryDirection = planarFaceByClosestCoord.FaceNormal,
                 GeometryOrigin = planarFaceByClosestCoord.Origin,
                 Coord = coordinate
            };
        }

        protected override void DefineTextLineToElementDirection(Dimensions.DimensionDefinition definition)
        {
            DefineTextLineToElementDirection(definition as DimensionDefinition_Revit);
        }

        protected void DefineTextLineToElementDirection(DimensionDefinition_Revit definition)
        {
            // When the tap points along the view direction, that direction would leave the view
            // plane, so the offset is set to the zero vector; otherwise the text moves along the
            // tap's outward direction.
            var forwardOrBackwards= TapOuterConnector.Direction.IsParallelTo(_viewDirection.AsXYZ());
            var tapDirection = forwardOrBackwards ? XYZ.Zero : TapOuterConnector.Direction; 
            definition.TextLineOffsetDirection = tapDirection;

        }

        /// <summary>
        /// One dimensioning case whose delegates are evaluated only when the builder asks for its
        /// references, plane or text direction, so they read the builder's state at that time.
        /// </summary>
        class tapDimensionBuildCase : DimensionDefinition_Revit
        {
            public string description { get; set; }
            public Func<bool> condition { get; set; }
            public Func<List<DimensionableReference_Revit>> getReferences { get; set; }
            public Func<XYZ> getDirection { get; set; }
            public Func<Plane> getPlane { get; set; }

            public tapDimensionBuildCase(
                BIMProElement_Revit dimensionedElement,
                List<DimensionableReference_Revit> dimensionableReferences,
                SketchableView sketchableView) : base(dimensionedElement, dimensionableReferences, sketchableView)
            {
                // Tags each case with the builder's class name.
                DimensionBuilder = nameof(DimensionBuilder_RectangularDuctTap_Revit);
            }
        }

        protected List<DimensionDefinition_Revit> _dimensionDefinitionsTapCase
        {
            get
            {
                // Re-evaluates every stored case's condition each time it is read, returning only
                // those that currently apply.
                return dimensionBuildCiterias.Where(x =>
                x.condition()).OfType<DimensionDefinition_Revit>()
                .ToList();
            }
            set
            {
                // OfType drops any definition that isn't a tap case, and any null, so the getter
                // can call condition on each item.
                dimensionBuildCiterias = value.OfType<tapDimensionBuildCase>().ToList();
            }
        }


    }

}
