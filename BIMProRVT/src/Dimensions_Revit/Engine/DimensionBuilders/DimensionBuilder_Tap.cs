/*
 * Builds dimension definitions that measure tap fittings against the straight segment they branch
 * from. The builder pairs each tap's first reference with one end, the shared end, or every end of
 * the first straight, depending on the rule's StraightEndToDimension. Each straight reference is
 * first moved to a vertex of the straight's geometry that suits the tap's direction.
 * BuildDefinition then replaces every definition that holds a tap reference with copies built per
 * plane of the straight's basis, reshaping the references and text line for each plane. The
 * overrides give the plane, element line and text direction from the straight's basis, or from the
 * view plane outside 3D.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using Dimensions;
using Dimensions.DimensionRules;
using Dimensions.Common.Enumerations;

using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using ObroLix.HELPERS.Creation;

using BradeLia.Common.Enumerations;
using BradeLia.Maths.Geometry;
using BradeLia.Revit.VectorMath;
using Point = Autodesk.Revit.DB.Point;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    class DimensionBuilder_Tap : IDimensionBuilder_4_4_2_2
    {
        /// <summary>
        /// Hides the base Rule with the tap-specific type; when the base rule is not a
        /// DimensionRule_Taps_4_4_2_2, each read returns a new default instance, so changes made to
        /// it are not kept.
        /// </summary>
        public new DimensionRule_Taps_4_4_2_2 Rule => (base.Rule as DimensionRule_Taps_4_4_2_2) ?? new DimensionRule_Taps_4_4_2_2();

        private BIMProElement_Revit DimensionedStraight { get; }

        public DimensionBuilder_Tap(IEnumerable<BIMProElement_Revit> elementsToDimension, IDimensionRule_4_4_2_2 dimensionOptions, SketchableView_4_4_2_2 sketchableView, Document doc, BIMProElementPool elementPool)
            : base(elementsToDimension, dimensionOptions, sketchableView, doc, elementPool)
        {
            // Only the first element flagged as straight is used by the plane, element line and
            // multi-planar steps; any other straights in the set are ignored there.
            DimensionedStraight = _elementsToDimension.FirstOrDefault(x => x.IsStraight);
        }

        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            return getDimensionablePair();
        }

        public override void BuildDefinition(SketchableView_4_4_2_2 view)
        {
            base.BuildDefinition(view);
            // The ToList snapshot is required because the loop body removes and adds definitions
            // in _dimensionDefinitions; enumerating the live list while changing it would throw
            // InvalidOperationException.
            foreach (var definition in _dimensionDefinitions.Where(x => x.LeftToRightReferences.Any(y => y.Element.IsTap)).ToList())
            {
                // The basis is the same for every definition, taken from the straight's own axes
                // and centre, so all split dimensions share one set of planes.
                var basis = new PlaneBasis_Revit(DimensionedStraight.Basis, DimensionedStraight.CenterXYZ);
                var multiPlanarDimensions = createMultiPlanarDimensions(definition, basis);
                // The original definition is replaced by its per-plane copies; if no plane yields
                // a copy, the definition is simply dropped.
                _dimensionDefinitions.Remove(definition);
                _dimensionDefinitions.AddRange(multiPlanarDimensions);
            }
        }

        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition)
        { }

        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition)
        {
            // In 3D the plane passes through the straight's centre with its normal along the
            // straight's Y axis, so it holds the straight's X and Z axes; in other views the view
            // plane is used.
            definition.Plane = _is3dView ? BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(DimensionedStraight.Basis.Y.AsXYZ(), DimensionedStraight.CenterXYZ) : _viewPlane;
        }

        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition)
        {
            // Unbound line through the straight's centre along its X axis, i.e. the run direction
            // of the straight.
            definition.ElementLine = Line.CreateUnbound(DimensionedStraight.CenterXYZ, DimensionedStraight.Basis.X.AsXYZ());
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
            // Offsets text along the plane's Y vector when the plane's X vector runs with the
            // element, otherwise along X. Example: a straight along world X in a plan whose XVec
            // is world X gives an offset along YVec.
            var textDirection = definition.Plane.XVec.IsParallelTo(definition.ElementLine.Direction) ? definition.Plane.YVec : definition.Plane.XVec;
            definition.TextLineOffsetDirection = textDirection;
        }

        /// <summary>
        /// Returns null, not an empty list, when there is no straight or it has no references; an
        /// unmatched rule mode yields an empty list.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> getDimensionablePair()
        {
            var return_dimensions = new List<DimensionDefinition_4_4_2_2>();

            var _straight = _elementsToDimension.FirstOrDefault(x => x.IsStraight);
            if (_straight == null) return null;
            if (_straight.DimensionableReferences == null || _straight.DimensionableReferences.Count == 0) return null;

            // A deferred query, so it is re-evaluated each time it is enumerated below.
            var _taps = _elementsToDimension.Where(p => p.IsTap);

            if (Rule.StraightEndToDimension == DimensionedEndOfStraight.NearestEnd)
            {
                foreach (var tap in _taps)
                {
                    if (tap.DimensionableReferences == null || tap.DimensionableReferences.Count == 0)
                        continue;

                    // Only the first reference of each tap takes part in the dimension.
                    var tapReference = tap.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();

                    DimensionableReference_4_4_2_2 straightReference = _straight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();

                    // Switches to the straight's last reference when the tap is nearer to it than
                    // to the first. Example: a tap 2 ft from the last reference and 10 ft from the
                    // first picks the last, unless those 2 ft are within the document's
                    // ShortCurveTolerance, in which case the first is kept.
                    if (tapReference.Coord.DistanceTo(_straight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last().Coord) < tapReference.Coord.DistanceTo(straightReference.Coord))
                    {
                        if (tapReference.Coord.DistanceTo(_straight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last().Coord) <= _straight.Element.Document.Application.ShortCurveTolerance)
                        {
                            straightReference = _straight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                        }
                        else
                        {
                            straightReference = _straight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last();
                        }
                    }

                    // The chosen end is moved to a vertex of the straight that suits this tap's
                    // direction, so each tap can get a different straight point.
                    var _updatedStraightReference = updateRectangularDuctStraightReference(_straight, straightReference, tapReference);

                    var dimReferences = new List<DimensionableReference_4_4_2_2>() { tapReference, _updatedStraightReference };
                    // One two-reference definition per tap, owned by the straight element carried
                    // on the updated reference.
                    return_dimensions.Add(new DimensionDefinition_4_4_2_2(_updatedStraightReference.Element, dimReferences, SketchableView));
                }
            }
            else if (Rule.StraightEndToDimension == DimensionedEndOfStraight.SameEnd)
            {
                var straightReference = _straight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().FirstOrDefault();
                // Every tap shares the one straight reference, which is adjusted against the first
                // tap that has references only; with no such tap it stays as it is.
                DimensionableReference_4_4_2_2 tapReference = _taps.FirstOrDefault(x => x.DimensionableReferences?.Count > 0)?.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                straightReference = updateRectangularDuctStraightReference(_straight, straightReference, tapReference);

                foreach (var tap in _taps)
                {
                    if (tap.DimensionableReferences == null || tap.DimensionableReferences.Count == 0)
                        continue;

                    tapReference = tap.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                    // All definitions in this mode hold the same straight reference instance;
                    // createMultiPlanarDimensions clones references before changing them, so the
                    // shared object is not altered there.
                    var dimReferences = new List<DimensionableReference_4_4_2_2>() { tapReference, straightReference };
                    return_dimensions.Add(new DimensionDefinition_4_4_2_2(straightReference.Element, dimReferences, SketchableView));
                }
            }
            else if (Rule.StraightEndToDimension == DimensionedEndOfStraight.BothEnds)
            {
                // A single definition collects the first reference of every tap followed by every
                // end of the straight.
                var dimReferences = new List<DimensionableReference_4_4_2_2>();
                foreach (var tap in _taps)
                {
                    if (tap.DimensionableReferences == null || tap.DimensionableReferences.Count == 0)
                        continue;

                    var tapReference = tap.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                    dimReferences.Add(tapReference);
                }

                // In this mode every end of the straight is adjusted against the first tap that has
                // references only. If there is no such tap, null is passed through.
                DimensionableReference_4_4_2_2 firstTapReference = _taps.FirstOrDefault(x => x.DimensionableReferences?.Count > 0)?.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                foreach (DimensionableReference_4_4_2_2 strRef in _straight.DimensionableReferences)
                {
                    var _updatedStraightReference = updateRectangularDuctStraightReference(_straight, strRef, firstTapReference);
                    dimReferences.Add(_updatedStraightReference);
                }
                // The definition is withheld when it holds tap references but no straight
                // reference, leaving the result empty.
                if (dimReferences.Any(x => x.Element.IsTap))
                {
                    if (!dimReferences.Any(x => x.Element.IsStraight))
                        return return_dimensions;
                }
                return_dimensions.Add(new DimensionDefinition_4_4_2_2(_straight, dimReferences, SketchableView));
            }

            return return_dimensions;
        }

        /// <summary>
        /// Makes one candidate copy per plane of the basis, keeps only YZ and XY copies that pass
        /// the checks below, and drops copies whose reference list matches one already kept.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> createMultiPlanarDimensions(DimensionDefinition_4_4_2_2 validDimDefinition, PlaneBasis_Revit planeBasis)
        {
            List<DimensionDefinition_4_4_2_2> _dims = new List<DimensionDefinition_4_4_2_2>();

            foreach (var plane in planeBasis.Planes)
            {
                List<DimensionableReference_4_4_2_2> _refs = new List<DimensionableReference_4_4_2_2>();
                // References are cloned so that the per-plane changes below do not touch the
                // source definition or the other planes' copies.
                validDimDefinition.LeftToRightReferences.ForEach(x => _refs.Add(x.Clone()));
                DimensionDefinition_4_4_2_2 _returnDimension = new DimensionDefinition_4_4_2_2(validDimDefinition.DimensionedElement, _refs, SketchableView)
                {
                    Basis = planeBasis.VectorBasis as VectorBasis_Revit,
                };
                // If the new definition has no plane yet, 3D views use the basis plane being
                // processed and other views use the sketch view's plane.
                if (_returnDimension.Plane == null)
                    _returnDimension.Plane = _is3dView ? plane : SketchableView.Plane;

                var tapReferences = _returnDimension.LeftToRightReferences.Where(x => x.Element.IsTap);
                // The connector of the tap nearest to its first reference's point; its Z basis is
                // the connector's normal and drives the direction choices below.
                var _po = ObroLix.HELPERS.ElementUtils.GetClosestConnector(tapReferences.First().Coord, tapReferences.First().Element.Element);
                XYZ _poNormal = _po.CoordinateSystem.BasisZ;

                // Outside 3D the YZ copy is kept only when the tap's connector normal is parallel
                // to the view direction, i.e. the tap points toward or away from the viewer.
                if (!_is3dView && plane == planeBasis.YZ && !_poNormal.IsParallelTo(SketchableView.View.ViewDirection))
                    continue;

                var straightReference = _returnDimension.LeftToRightReferences.Where(x => x.Element.IsStraight).FirstOrDefault();
                if (plane == planeBasis.YZ)
                {
                    if (!tapReferences.Any())
                        continue;

                    if (_is3dView)
                    {
                        // Visits every reference whose geometry is a planar face, not only tap
                        // ones; each gets a direction across its face normal and the reversed
                        // connector normal.
                        foreach (var tapReference in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObject is PlanarFace))
                        {
                            XYZ _tapNormal = ((tapReference.GeometryObject as PlanarFace).FaceNormal);
                            var _tapFacingNormalTowardsStraight = _poNormal.Negate().CrossProduct(_tapNormal);
                            // The guide runs 100 units from the face origin; the element point
                            // returned for the guide's end becomes the new reference. The text
                            // line is reset on each pass, so the last face sets it.
                            var guideLine = Line.CreateBound((tapReference.GeometryObject as PlanarFace).Origin, (tapReference.GeometryObject as PlanarFace).Origin + _tapFacingNormalTowardsStraight * 100);
                            var updatedPoint = GeometryUtils_4_4_2_2.GetPointByCoord(tapReference.Element.Element, guideLine.GetEndPoint(1));
                            tapReference.UpdateDimensionableReference(updatedPoint.Reference, updatedPoint);
                            _returnDimension.TextLine = Line.CreateUnbound(_po.Origin, _tapFacingNormalTowardsStraight);
                        }
                    }
                    else
                    {
                        if (straightReference.Shape == ConnectorProfileType.Rectangular || straightReference.Shape == ConnectorProfileType.Oval)
                        {
                            // For rectangular or oval straights in a 2D view, the tap is measured
                            // along the view's down direction.
                            var _tapFacingNormalTowardsStraight = SketchableView.View.UpDirection.Negate();
                            if (Rule.StraightEndToDimension == DimensionedEndOfStraight.BothEnds)
                            {
                                // In BothEnds mode the first planar-face reference is removed
                                // before the tap's two ends are added.
                                var planarFaceTapRef = _returnDimension.LeftToRightReferences.First(x => x.GeometryObject is PlanarFace);
                                _returnDimension.LeftToRightReferences.Remove(planarFaceTapRef);
                            }

                            // Only the first planar-face reference is processed; the break is
                            // needed because the list is added to and replaced inside this loop,
                            // and continuing to enumerate it would fail.
                            foreach (var tapReference in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObject is PlanarFace))
                            {
                                // Points 10 units down and 10 units up from the face origin give
                                // the tap's far end (a new clone) and near end (the original
                                // reference, updated in place).
                                var guideLine = Line.CreateBound((tapReference.GeometryObject as PlanarFace).Origin, (tapReference.GeometryObject as PlanarFace).Origin + _tapFacingNormalTowardsStraight * 10);
                                var updatedPoint = GeometryUtils_4_4_2_2.GetPointByCoord(tapReference.Element.Element, guideLine.GetEndPoint(1));
                                DimensionableReference_4_4_2_2 tapReferenceOtherEnd = tapReference.Clone();
                                tapReferenceOtherEnd.UpdateDimensionableReference(updatedPoint.Reference, updatedPoint);

                                guideLine = Line.CreateBound((tapReference.GeometryObject as PlanarFace).Origin, (tapReference.GeometryObject as PlanarFace).Origin + _tapFacingNormalTowardsStraight.Negate() * 10);
                                var updatedPointNearEnd = GeometryUtils_4_4_2_2.GetPointByCoord(tapReference.Element.Element, guideLine.GetEndPoint(1));
                                tapReference.UpdateDimensionableReference(updatedPointNearEnd.Reference, updatedPointNearEnd);

                                _returnDimension.LeftToRightReferences.Add(tapReferenceOtherEnd);
                                // Convert.ToInt32(!IsStraight) gives 0 for straight references and
                                // 1 for the rest, so the stable OrderBy puts the straight
                                // references first and keeps each group's order.
                                _returnDimension.LeftToRightReferences = _returnDimension.LeftToRightReferences.OrderBy(x => Convert.ToInt32(!x.Element.IsStraight)).ToList();
                                // The text line runs from the near end toward the far end.
                                _returnDimension.TextLine = Line.CreateUnbound(updatedPointNearEnd.Coord, updatedPointNearEnd.Coord.DirectionTo(updatedPoint.Coord));
                                break;
                            }
                        }
                        else if (!tapReferences.Any(x => x.Element.FormType == FormType.Tap))
                        {
                            continue;
                        }
                        else
                        {
                            foreach (var tapReference in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObject is PlanarFace))
                            {
                                // Each planar-face reference is replaced by the tap element's line
                                // that ends at the face origin.
                                var tapLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(tapReference.Element.Element, (tapReference.GeometryObject as PlanarFace).Origin, false);
                                tapReference.UpdateDimensionableReference(tapLine.Reference, tapLine);
                            }
                        }
                    }
                }
                else if (plane == planeBasis.XY && tapReferences.Any())
                {
                    // Only angled taps of rectangular or oval shape are reshaped in XY; other taps
                    // keep their references and get the default text line below.
                    if (tapReferences.Any(x => x.Element.FormType == FormType.AngledTap && (x.Shape == ConnectorProfileType.Rectangular || x.Shape == ConnectorProfileType.Oval)))
                    {
                        foreach (var tapReference in _returnDimension.LeftToRightReferences.Where(x => x.GeometryObject is Line))
                        {
                            // Each line reference is replaced by the element point at the line's
                            // origin.
                            var updatedPoint = GeometryUtils_4_4_2_2.GetPointByCoord(tapReference.Element.Element, (tapReference.GeometryObject as Line).Origin);
                            tapReference.UpdateDimensionableReference(updatedPoint.Reference, updatedPoint);
                        }
                        // The text line passes through the left reference projected onto the plane
                        // and runs along the basis X axis.
                        var _tapOrigin = ViewUtils_4_4_2_2.ProjectOnto(_returnDimension.Plane, _returnDimension.LeftReference.Coord);
                        _returnDimension.TextLine = Line.CreateUnbound(_tapOrigin, planeBasis.VectorBasis.X.AsXYZ());
                    }
                }
                else
                {
                    // Planes other than YZ and XY, and XY when it holds no tap, produce no copy.
                    continue;
                }

                // Copies with a reference list equivalent to one already kept are dropped, so two
                // planes producing the same references yield one dimension.
                if (!_dims.Any(x => x.IsReferenceListEquivalentTo(_returnDimension)))
                {
                    var _tapOrigin = ViewUtils_4_4_2_2.ProjectOnto(_returnDimension.Plane, _returnDimension.LeftReference.Coord);
                    // A text line set in the branches above is kept; otherwise it defaults to the
                    // projected left reference along the basis X axis.
                    _returnDimension.TextLine = _returnDimension.TextLine ??
                        Line.CreateUnbound(_tapOrigin, planeBasis.VectorBasis.X.AsXYZ());

                    _dims.Add(_returnDimension);
                }
            }

            // Tags each result with the builder that produced it.
            _dims.ForEach(x => x.DimensionBuilder = "DimensionBuilder_Tap");

            return _dims;
        }

        /// <summary>
        /// Returns the given reference unchanged when the straight has no points or there is no tap
        /// reference; otherwise tries to replace it with a vertex of the straight chosen by the
        /// tap's direction.
        /// </summary>
        private DimensionableReference_4_4_2_2 updateRectangularDuctStraightReference(BIMProElement_Revit straight, DimensionableReference_4_4_2_2 _straightReference, DimensionableReference_4_4_2_2 tapReference)
        {
            var _points = GeometryUtils_4_4_2_2.GetPoints(straight.Element)?.ToList();
            if (_points == null || !_points.Any() || tapReference == null)
            {
                return _straightReference;
            }

            var _straightReferenceCoord = _straightReference.Coord;
            var _planarFace = GeometryUtils_4_4_2_2.GetFaceByCoord(straight.Element, _straightReferenceCoord);
            // The local basis follows the straight's line ending at the reference point, or the
            // face normal when no such line is found.
            VectorBasis_Revit _basis = new VectorBasis_Revit((GeometryUtils_4_4_2_2.GetLineByEndCoord(straight.Element, _straightReferenceCoord, false)?.Direction ?? _planarFace.FaceNormal));

            var _po = ObroLix.HELPERS.ElementUtils.GetClosestConnector(tapReference.Coord, tapReference.Element.Element);
            XYZ _poNormal = _po.CoordinateSystem.BasisZ;

            // The tap's direction comes from its line ending at the tap point or, failing that,
            // from the connector normal.
            Line _poLine = GeometryUtils_4_4_2_2.GetLineByEndCoord(tapReference.Element.Element, tapReference.Coord, false) ?? Line.CreateUnbound(tapReference.Coord, _poNormal);

            // Snaps the tap direction to the nearest axis of the straight's local basis, which
            // picks one of the three cases below.
            XYZ NearestBasis = _poLine.Direction.GetNearestBasis(_basis);
            Point _newStraightRef = null;

            if (NearestBasis.IsAlmostEqualTo(_basis.Y) || NearestBasis.IsAlmostEqualTo(_basis.Y.Negate()))
            {
                // Tap along ±Y: among points sharing the exact lowest Z, the one nearest the tap
                // is taken; the match is exact equality, with no tolerance.
                double _lowestCoordZ = _points.Min(p => p.Coord.Z);
                _newStraightRef = _points
                    .Where(p => p.Coord.Z == _lowestCoordZ)
                    .OrderBy(p => p.Coord.DistanceTo(tapReference.Coord)).FirstOrDefault();
            }
            else if (_poLine.Direction.IsAlmostEqualTo(_basis.Z) || _poLine.Direction.IsAlmostEqualTo(_basis.Z.Negate()))
            {
                // Keeps only points more than 1/32 inch off the plane through the reference point
                // with normal Y, then the one nearest the tap.
                var _bottomPlaneOfStraight = BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(_basis.Y, _straightReferenceCoord);
                _newStraightRef = _points
                                .Where(p => p.Coord.DistanceTo(ViewUtils_4_4_2_2.ProjectOnto(_bottomPlaneOfStraight, p.Coord)) > GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
                                .OrderBy(p => p.Coord.DistanceTo(tapReference.Coord)).FirstOrDefault();
            }
            else
            {
                // Any other direction: points lying within 1e-9 of an edge of the reference face
                // are candidates, and the nearest to the tap is taken.
                var _straightFaceCurves = new List<Curve>();
                foreach (EdgeArray _loop in _planarFace.EdgeLoops)
                {
                    foreach (Edge _edge in _loop)
                    {
                        _straightFaceCurves.Add(_edge.AsCurve());
                    }
                }
                var _nearRefs = new List<Point>();
                foreach (var _point in _points)
                {
                    if (_straightFaceCurves.Any(p => p.Distance(_point.Coord) <= 1e-09))
                    {
                        _nearRefs.Add(_point);
                    }
                }
                _newStraightRef = _nearRefs
                                .OrderBy(p => p.Coord.DistanceTo(tapReference.Coord)).FirstOrDefault();
            }
            // The new reference keeps the old shape and sizes, but is placed on the face found at
            // the old point, converted to a long reference, with the chosen vertex as its
            // coordinate.
            if (_newStraightRef != null)
            {
                _straightReference = new DimensionableReference_4_4_2_2()
                {
                    Reference = _planarFace.Reference.ConvertToLongReference(straight.Element),
                    Element = straight,
                    GeometryObject = _planarFace,
                    Coord = _newStraightRef.Coord,
                    Shape = _straightReference.Shape,
                    Width = _straightReference.Width,
                    Height = _straightReference.Height,
                    Diameter = _straightReference.Diameter,
                };
            }

            return _straightReference;
        }
    }
}
