/*
 * Builds dimension definitions between a rectangular duct tap and the straight duct it sits on.
 * The constructor picks the one straight and one tap, orders their connectors by distance to each
 * other and sorts the straight's corner points along its axes. buildEmptyDimensionDefinitions
 * lists six candidate cases, and each read of _dimensionDefinitions keeps only those whose
 * condition matches the current view kind and orientation. The overridden Define methods then fill
 * each kept case by invoking its stored reference, plane and direction functions, which read the
 * connectors and sorted points captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_RectangularDuctTap_4_4_2_2 : IDimensionBuilder_4_4_2_2
    {
        /// <summary>
        /// When the base rule is not a taps rule, a freshly constructed default taps rule is
        /// returned instead, so callers never get null here.
        /// </summary>
        public DimensionRule_Taps_4_4_2_2 Rule => base.Rule as DimensionRule_Taps_4_4_2_2 ?? new DimensionRule_Taps_4_4_2_2();

        public DimensionBuilder_RectangularDuctTap_4_4_2_2(IEnumerable<BIMProElement_Revit> elementsToDimension, IDimensionRule_4_4_2_2 rule, SketchableView_4_4_2_2 sketchableView, Document doc, BIMProElementPool elementPool)
            : base(elementsToDimension, rule, sketchableView, doc, elementPool)
        {
           var errMsg = "List of elements passed to Tap Dimension Builder must contain exactly one tap and one straight.";  
            // A wrong element mix is logged. With no tap or no straight, construction stops
            // with an ArgumentException.
            if(!(_elementsToDimension.Count(x=>x.IsStraight) == 1 && _elementsToDimension.Count(x=>x.IsTap || x.IsAngledTap) == 1))
            {
                // Logging does not stop construction: with two taps, for example, building
                // continues using the first tap found.
                Log.Instance.Error($"Invalid Elements: {errMsg}");
            }

            // FirstOrDefault takes the first match in enumeration order, so any extra straights or
            // taps are ignored.
            Straight = _elementsToDimension.FirstOrDefault(x => x.IsStraight);
            Tap = _elementsToDimension.FirstOrDefault(x => x.IsTap || x.IsAngledTap);
            if (Straight == null || Tap == null)
            {
                throw new ArgumentException(errMsg, nameof(elementsToDimension));
            }

           // Sorting by distance to the straight's centre makes the first tap connector the one
           // joined to the straight (inner) and the last the free end (outer); with a single
           // connector both properties hold the same one.
           var tapConnectors = Tap.ConnectorDatas_Revit.OrderBy(x => x.CoordinateXYZ.DistanceTo(Straight.CenterXYZ));
                TapInnerConnector = tapConnectors.FirstOrDefault();
                TapOuterConnector = tapConnectors.LastOrDefault();

           // Sorted by distance to the tap's centre, the first straight connector is the end
           // nearer the tap and the last the far end, used as the optional second straight
           // reference.
           var straightConnectors = Straight.ConnectorDatas_Revit.OrderBy(x => x.CoordinateXYZ.DistanceTo(Tap.CenterXYZ));
                StraightClosestConnector = straightConnectors.FirstOrDefault();
                StraightFurthestConnector = straightConnectors.LastOrDefault();

           // These sorts must run after the connector properties are set, because TapYDirection
           // below is computed from TapOuterConnector and StraightClosestConnector.
           var straightCorners = GeometryUtils_4_4_2_2.GetPoints(Straight.Element);
                StraightPointsSortedTopToBottom = Straight.CenterXYZ.SortPointsByDistanceTo_Signed(Straight.Basis.UpwardDirection.AsXYZ().Negate(), straightCorners.Select(x => x.Coord)).ToList();
                StraightPointsSortedFrontToBack = Straight.CenterXYZ.SortPointsByDistanceTo_Signed(Straight.Basis.OutwardDirection.AsXYZ().Negate(), straightCorners.Select(x => x.Coord)).ToList(); 
                StraightPointsSortedTapYDiection = Straight.CenterXYZ.SortPointsByDistanceTo_Signed(TapYDirection, straightCorners.Select(x => x.Coord)).ToList(); 
        }


        private BIMProElement_Revit Straight { get; }
        private BIMProElement_Revit Tap { get; }


        /// <summary>
        /// True only when both elements exist and each has at least one dimensionable reference.
        /// </summary>
        private bool _isValid => Straight?.DimensionableReferences != null
            && Straight.DimensionableReferences.Count > 0
            && Tap?.DimensionableReferences != null
            && Tap.DimensionableReferences.Count > 0;

        /// <summary>
        /// When the rule asks for both ends, the 3D and profile cases add a third reference at the
        /// straight's far end.
        /// </summary>
        private bool _dimensionToBothEnds => Rule.StraightEndToDimension == DimensionedEndOfStraight.BothEnds;

        /// <summary>
        /// When true, the Y-direction cases apply even for a tap centred on the straight.
        /// </summary>
        private bool _dimensionYDirectionForTapsOnCenterLine { get; set; }

        private ConnectorData_Revit TapInnerConnector { get; set; } 
        private ConnectorData_Revit TapOuterConnector { get; set; } 
        private ConnectorData_Revit StraightClosestConnector { get; set; } 
        private ConnectorData_Revit StraightFurthestConnector { get; set; } 

        private List<XYZ> StraightPointsSortedTopToBottom { get; set; }
        private List<XYZ> StraightPointsSortedFrontToBack { get; set; }
        private List<XYZ> StraightPointsSortedTapYDiection { get; set; }

        //Direction tap lays out from straight, perpendicular to tap connector.
        private XYZ TapYDirection => TapOuterConnector.Direction.CrossProduct(StraightClosestConnector.Direction);

        /// <summary>
        /// The tap is off the straight's centre line when the inner tap connector and the near
        /// straight connector differ along TapYDirection; rounding to three decimals treats tiny
        /// gaps as zero, e.g. 0.0004 rounds to 0 (no Y dimension) while 0.25 stays 0.25 (Y
        /// dimension added).
        /// </summary>
        private bool _isYDirectionDimensionNeeded => _dimensionYDirectionForTapsOnCenterLine || (Math.Round(TapInnerConnector.CoordinateXYZ.DistanceTo(StraightClosestConnector.CoordinateXYZ, TapYDirection), 3) != 0);

        /// <summary>
        /// The getter re-evaluates every case's condition on each read, so results follow the
        /// current view; the setter keeps only tapDimensionBuildCase instances and drops any other
        /// definition type.
        /// </summary>
        protected override List<DimensionDefinition_4_4_2_2> _dimensionDefinitions { get => dimensionBuildCiterias.Where(x=>x.condition()).OfType<DimensionDefinition_4_4_2_2>().ToList(); set => dimensionBuildCiterias = value.OfType<tapDimensionBuildCase>().ToList(); }
        /// <summary>
        /// Holds deferred functions so references, plane and direction are computed only when the
        /// Define methods run, not when the case list is built.
        /// </summary>
        private class tapDimensionBuildCase : DimensionDefinition_4_4_2_2
        {
            public string description { get; set; }

            public Func<bool> condition { get; set; }

            public Func<List<DimensionableReference_4_4_2_2>> getReferences { get; set; }

            public Func<XYZ> getDirection { get; set; }

            public Func<Plane> getPlane { get; set; }

            public tapDimensionBuildCase(BIMProElement_Revit dimensionedElement, List<DimensionableReference_4_4_2_2> dimensionableReferences, SketchableView_4_4_2_2 sketchableView) : base(dimensionedElement, dimensionableReferences, sketchableView)
            {
                // Tags every definition with this builder's name.
                DimensionBuilder = nameof(DimensionBuilder_RectangularDuctTap_4_4_2_2);
            }
        }
        /// <summary>
        /// Starts empty and is filled only through the _dimensionDefinitions setter.
        /// </summary>
        private List<tapDimensionBuildCase> dimensionBuildCiterias = new List<tapDimensionBuildCase>();

        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            // Each case dimensions the tap and starts with null references, which
            // DefineDimensionableReferences fills later; X cases measure along the straight's
            // connector direction, Y cases along TapYDirection.
            var definitions = new List<DimensionDefinition_4_4_2_2>()
            {
                new tapDimensionBuildCase(Tap, null, SketchableView)
                {
                    // In a 3D view the X dimension always applies and the Y dimension only when
                    // the tap is off centre; both place the dimension in a plane through the tap
                    // centre, not the view plane.
                    description = "3D View, Straight Connector to Tap (X-Direction)",
                    condition = () => _is3dView,
                    getReferences = () => getReferences_XDirection(_dimensionToBothEnds),
                    getPlane = () => getPlane_ThroughTapCenterLine_XDirection(),
                    getDirection = () => StraightClosestConnector.Direction
                },

                new tapDimensionBuildCase(Tap, null, SketchableView)
                {
                    description = "3D View, Straight Bottom or Side to Tap (Y-Direction)",
                    condition = () => _isYDirectionDimensionNeeded && _is3dView,
                    getReferences = () => getReferences_YDirection(_dimensionToBothEnds),
                    getPlane = () => getPlane_ThroughTapCenterLine_YDirection(),
                    getDirection = () => TapYDirection
                },

                new tapDimensionBuildCase(Tap, null, SketchableView)
                {
                    description = "Tap Face View, Straight Connector to Tap (X-Direction)",
                    condition = () => _is2dView && _viewDirection.IsParallelTo(TapOuterConnector.Direction),
                    getReferences = () => getReferences_XDirection(true),
                    getPlane = () => _viewPlane,
                    getDirection = () => StraightClosestConnector.Direction
                },

                new tapDimensionBuildCase(Tap, null, SketchableView)
                {
                    description = "Tap Face View, Straight Bottom or Side to Tap (Y-Direction)",
                    condition = () => _isYDirectionDimensionNeeded && _is2dView && _viewDirection.IsParallelTo(TapOuterConnector.Direction),
                    getReferences = () => getReferences_YDirection(true),
                    getPlane = () => _viewPlane,
                    getDirection = () => TapYDirection
                },
                
                new tapDimensionBuildCase(Tap, null, SketchableView)
                {
                    description = "Tap Profile View, Straight Connector to Tap (X-Direction)",
                    condition = () => _is2dView && _viewDirection.IsOrthogonalTo(TapOuterConnector.Direction) && !_viewDirection.IsParallelTo(StraightClosestConnector.Direction),
                    getReferences = () => getReferences_XDirection(_dimensionToBothEnds),
                    getPlane = () => _viewPlane,
                    getDirection = () => StraightClosestConnector.Direction
                },

                new tapDimensionBuildCase(Tap, null, SketchableView)
                {
                    description = "Tap Profile View (front of straight only), Straight Connector to Tap (Y-Direction)",
                    condition = () => _isYDirectionDimensionNeeded && _is2dView && _viewDirection.IsOrthogonalTo(TapOuterConnector.Direction) && _viewDirection.IsParallelTo(StraightClosestConnector.Direction),
                    getReferences = () => getReferences_YDirection(_dimensionToBothEnds),
                    getPlane = () => _viewPlane,
                    getDirection = () => TapYDirection
                }
            };

            // Tap face views (looking along the tap) always include the straight's far end;
            // profile views give X unless looking along the straight, and Y only when looking
            // along it.
            return definitions;
        }


        /// <summary>
        /// Expects definitions produced by buildEmptyDimensionDefinitions, since the private
        /// overload reads their stored functions.
        /// </summary>
        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition) => DefineDimensionableReferences(definition as tapDimensionBuildCase);

        private void DefineDimensionableReferences(tapDimensionBuildCase definition)
        {
            definition.DimensionedElement = Tap;
            // The reference function runs here, so connectors and sorted points are read at this
            // moment rather than when the case was created.
            definition.LeftToRightReferences = definition.getReferences();
        }

        /// <summary>
        /// Order is near straight end, tap, then optionally the far straight end, matching the
        /// left-to-right order the definition expects.
        /// </summary>
        private List<DimensionableReference_4_4_2_2> getReferences_XDirection(bool includeFurthestEnd)
        {
            var tapReference = getTapReference();
            var straightReference = getStraightReference(StraightClosestConnector.CoordinateXYZ, tapReference);

            var references = new List<DimensionableReference_4_4_2_2>()
            {
                straightReference,
                tapReference
            };

            if (includeFurthestEnd)
            {
                references.Add(getReference_Point(Straight, StraightFurthestConnector.CoordinateXYZ));
            }

            return references;
        }

        private List<DimensionableReference_4_4_2_2> getReferences_YDirection(bool includeFurthestEnd)
        {
           // A vertical TapYDirection (within 0.001) means the tap leaves from the top or bottom,
           // so top-to-bottom points are used; otherwise front-to-back points; the last sorted
           // point serves as the near reference and the first as the far one.
           var straightPoints = TapYDirection.IsParallelTo(XYZ.BasisZ, 0.001) ? StraightPointsSortedTopToBottom : StraightPointsSortedFrontToBack;

           var tapReference = getTapReference();
           var straightClosestReference = getStraightReference(straightPoints.Last(), tapReference);

            var references = new List<DimensionableReference_4_4_2_2>()
            {
                straightClosestReference,
                tapReference
            };

            if (includeFurthestEnd)
            {
                references.Add(getReference_Point(Straight, straightPoints.First()));
            }

            return references;
        }

        //tap reference could be line or face if the connectors are not along the faces that create the tap oddity
        // but usually tap reference is a point
        private DimensionableReference_4_4_2_2 getStraightReference(XYZ coord, DimensionableReference_4_4_2_2 tapReference)
        {
            // A point tap reference is paired with a face on the straight at the coordinate; any
            // other tap reference is paired with a straight point.
            if (tapReference.GeometryObject is Point)
            {
                return getReference_Plane(Straight, coord);
            }
            else
            {
                return getReference_Point(Straight, coord);
            }
        }

        /// <summary>
        /// Uses the tap edge ending at the outer connector as a line reference when it runs
        /// perpendicular to the straight's location line; if either line is missing, for example
        /// when the straight's location curve is not a Line, or the lines are not perpendicular, a
        /// point at the outer connector is used.
        /// </summary>
        private DimensionableReference_4_4_2_2 getTapReference()
        {
            var tapLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(Tap.Element, TapOuterConnector.CoordinateXYZ, false);
            var straightLine = ((Straight?.Element.Location as LocationCurve)?.Curve) as Line;

            if (tapLine != null && straightLine != null && tapLine.Direction.IsOrthogonalTo(straightLine.Direction))
            {
                return getReference_Line(Tap, TapOuterConnector.CoordinateXYZ);
            }
            else
            {
                return getReference_Point(Tap, TapOuterConnector.CoordinateXYZ);
            }
        }

        
        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition) => DefinePlane(definition as tapDimensionBuildCase);

        private void DefinePlane(tapDimensionBuildCase definition) => definition.Plane = definition.getPlane();

        private Plane getPlane_ThroughTapCenterLine_XDirection()
        {
            // Because TapYDirection is a cross product of the tap and straight connector
            // directions, this plane contains the straight's axis and the tap's outward direction.
            var normal = TapYDirection; //Always perpendicular to the direction the dimension is built in
            var pt = Tap.CenterXYZ;     //at the Tap point

            return PlaneExtensions.CreateByNormalAndOrigin_Safe(normal, pt);
        }

        private Plane getPlane_ThroughTapCenterLine_YDirection()
        {
            // The plane contains TapYDirection, since that vector is perpendicular to the
            // straight's connector direction it is crossed with.
            var normal = StraightClosestConnector.Direction;    //Always perpendicular to the direction the dimension is built in
            var pt = Tap.CenterXYZ;                             //at the Tap point

            return PlaneExtensions.CreateByNormalAndOrigin_Safe(normal, pt);
        }

        private Plane getPlane_ThroughStraightCenterLine_XDirection()
        {
            // The plane passes through the straight's centre and lies across the tap's outward
            // direction.
            var normal = TapOuterConnector.Direction;    //Always perpendicular to the direction the dimension is built in
            var pt = Straight.CenterXYZ;                             //at the Straight point

            return PlaneExtensions.CreateByNormalAndOrigin_Safe(normal, pt);
        }


        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition) => DefineElementLine(definition as tapDimensionBuildCase);

        /// <summary>
        /// An unbound line through the tap's outer connector along the case direction, so its
        /// length does not limit where the dimension is placed.
        /// </summary>
        private void DefineElementLine(tapDimensionBuildCase definition) => definition.ElementLine = Line.CreateUnbound(TapOuterConnector.CoordinateXYZ, definition.getDirection());

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
           // When the tap points straight at the viewer, its direction has no on-screen component,
           // so a zero offset is used; otherwise text is offset along the tap's outward direction.
           var textLineOffsetDirection = TapOuterConnector.Direction.IsParallelTo(_viewDirection) ? XYZ.Zero : TapOuterConnector.Direction;
            definition.TextLineOffsetDirection = textLineOffsetDirection;
        }

       /// <summary>
       /// Finds the element edge ending at the coordinate; if none is found the null reference is
       /// still passed to ConvertToLongReference.
       /// </summary>
       private DimensionableReference_4_4_2_2 getReference_Line(BIMProElement_Revit element, XYZ coordinate)
        {
           var line = GeometryUtils_4_4_2_2.GetLineByEndCoord(element.Element, coordinate, false);
            return new DimensionableReference_4_4_2_2()
            {
                Element = element,
                GeometryObject = line,
                Reference = ((line as Curve)?.Reference).ConvertToLongReference(element.Element),
                Coord = coordinate
            };
        }

       /// <summary>
       /// Looks up the element face at the coordinate and wraps its reference, converted to a long
       /// reference, together with the coordinate.
       /// </summary>
       private DimensionableReference_4_4_2_2 getReference_Plane(BIMProElement_Revit element, XYZ coordinate)
        {
           var face = GeometryUtils_4_4_2_2.GetFaceByCoord(element.Element, coordinate);
            return new DimensionableReference_4_4_2_2()
            {
                Element = element,
                GeometryObject = face,
                Reference = ((face as Face)?.Reference).ConvertToLongReference(element.Element),
                Coord = coordinate
            };
        }

       /// <summary>
       /// Looks up a geometry point of the element at the coordinate; the point's reference may be
       /// null before conversion.
       /// </summary>
       private DimensionableReference_4_4_2_2 getReference_Point(BIMProElement_Revit element, XYZ coordinate)
        {
           var point = GeometryUtils_4_4_2_2.GetPointByCoord(element.Element, coordinate);
           return new DimensionableReference_4_4_2_2()
                {
                    Element = element,
                    GeometryObject = point,
                    Reference = (point?.Reference).ConvertToLongReference(element.Element),
                    Coord = coordinate
                };
        }

       /// <summary>
       /// Wraps the face found at the coordinate, converting its reference against the owning
       /// element.
       /// </summary>
       private DimensionableReference_4_4_2_2 getReference_Face(BIMProElement_Revit element, XYZ coordinate)
        {
           var face = GeometryUtils_4_4_2_2.GetFaceByCoord(element.Element, coordinate);
            return new DimensionableReference_4_4_2_2()
            {
                Element = element,
                GeometryObject = face,
                Reference = ((face as Face)?.Reference).ConvertToLongReference(element.Element),
                Coord = coordinate
            };
        }
    }
}
