/*
 * Builds dimensions that tie each olet to a straight among the given elements. The constructor
 * fixes the working Basis. getDimensionablePair then picks the straight and the olets and
 * dispatches on the rule's StraightEndToDimension to one of three builders. Each builder pairs
 * olet and straight references into the tuple handed on (reference list, view, element). Olets
 * with no curve connector are passed, with the straight, to the subclass's
 * updateDiscconectedOletReferencePoint. In 3D views DefinePlane reads the straight that pairing
 * selects, so pairing must run first.
 */
using BradeLia.Common;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using Creation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Elements;

namespace Dimensions.Engine.DimensionBuilders
{
    internal abstract class IDimensionBuilder_OLet : IDimensionBuilder
    {
        /// <summary>
        /// Set by getDimensionablePair to the first straight element. It is null until then, or
        /// when no straight is present, and DefinePlane reads it in 3D views.
        /// </summary>
        internal Elements.BIMProElement _dimensionedStraight;

        /// <summary>
        /// Holds every olet element of the set, refilled on each getDimensionablePair call; the
        /// three end builders iterate it.
        /// </summary>
        private List<Elements.BIMProElement> _oLets;

        /// <summary>
        /// Hook for subclasses, called only for olets with no curve connector, with the straight
        /// being dimensioned.
        /// </summary>
        internal abstract void updateDiscconectedOletReferencePoint(Elements.BIMProElement olet, Elements.BIMProElement straight);

        public VectorBasis Basis { get; }

        public DimensionRules.DimensionRule_OLets Rule { get; }

        private bool preferHorizontal => !straightIsVertical;

        /// <summary>
        /// True when the Basis X axis lies within 1 degree of the global Z axis.
        /// </summary>
        private bool straightIsVertical => LogicalFunctions.IsParallelTo(Basis.X, Vector3.UnitZ, new Angle("1 deg")[AngleUnits.Radians]);

        public IDimensionBuilder_OLet(IEnumerable<Elements.BIMProElement> elementsToDimension, DimensionRules.DimensionRule_OLets rule, ViewFrames.SketchableView sketchableView, ObjectPool<ITraversable> elementPool)
            : base(elementsToDimension, rule, sketchableView, elementPool)
        {
            Rule = rule;
            // Uses the Basis of the first straight element. With no straight, the elements are
            // grouped by collinear line and the basis is built from the largest group's line. The
            // comparison is strict, so among equal groups the first reached wins: sizes 3, 5, 5
            // keep the first group of 5. Aggregate without a seed needs at least one group, so
            // this fallback requires elements.
            Basis = _elementsToDimension
                .OfType<Elements.BIMProElement>()
                .FirstOrDefault(x => Elements.FormTypes.IsStraight(x.FormType))?
                .Basis
                ?? new VectorBasis(_elementsToDimension
                    .OfType<Elements.BIMProElement>()
                    .GroupByCollinearLine(ElementPool)
                    .Aggregate((biggestSet, next) => next.Value.Count > biggestSet.Value.Count ? next : biggestSet)
                    .Key);
        }

        /// <summary>
        /// Left empty: this builder gathers its references in getDimensionablePair.
        /// </summary>
        protected override void DefineDimensionableReferences(DimensionDefinition definition) { }

        protected override void DefinePlane(DimensionDefinition definition)
        {
            Vector3 normal;
            // The normal is Basis.X crossed with global Y. If Basis.X runs along Y, that product
            // is near zero within the tolerance, so Basis.X crossed with global X is used to keep
            // a usable normal.
            var cross = VectorFunctions.CrossProduct(Basis.X, Vector3.UnitY);
            normal = LogicalFunctions.IsAlmostEqualTo_Point(cross, Vector3.Zero, 0.0026041666666666665) ? VectorFunctions.CrossProduct(Basis.X, Vector3.UnitX) : cross;

            // In 3D views the plane passes through the dimensioned straight's center, so
            // _dimensionedStraight must already be set; other views use the view plane.
            definition.Plane = _is3dView ? PlaneFunctions.CreatePlane_ByNormalAndOrigin(normal, _dimensionedStraight.Center.AsVector3().Value) : _viewPlane;
        }
        protected override void DefineTextLineToElementDirection(DimensionDefinition definition)
        {
            // Offsets outward from the plane unless that direction lies within 0.1 degree of the
            // text line. In that case the plane's upward direction is used, so the offset never
            // runs along the line.
            var direction = PlaneFunctions.GetOutwardDirection(definition.Plane).IsParallelTo(definition.TextLine.Direction, 0.1 * Math.PI / 180) ? 
                PlaneFunctions.GetUpwardDirection(definition.Plane) :
                PlaneFunctions.GetOutwardDirection(definition.Plane); 
            definition.TextLineOffsetDirection = direction;
        }

        internal (List<IDimensionableReference>, ViewFrames.SketchableView view, ITraversable element)? getDimensionablePair()
        {
            // Both fields are refreshed on every call, so the builders and DefinePlane see the
            // latest selection.
            _dimensionedStraight = _elementsToDimension.OfType<Elements.BIMProElement>().FirstOrDefault(x => x.IsStraight);
            _oLets = _elementsToDimension.OfType<Elements.BIMProElement>().Where(p => p.IsOLet).ToList();

            // With no straight, or a straight without references, there is nothing to measure to
            // and null is returned.
            if (_dimensionedStraight?.DimensionableReferences == null || _dimensionedStraight.DimensionableReferences.Count() == 0)
            {
                return null;
            }

            // Rule values other than BothEnds and SameEnd fall through to the nearest-end
            // behaviour.
            switch (Rule.StraightEndToDimension)
            {
                case Common.Enumerations.DimensionedEndOfStraight.BothEnds:
                    return getBothEndsOletDefinition();
                case Common.Enumerations.DimensionedEndOfStraight.SameEnd:
                    return getSameEndOletDefinition();
                case Common.Enumerations.DimensionedEndOfStraight.NearestEnd:
                default:
                    return getNearestEndOletDefinition();
            }
        }

        internal (List<IDimensionableReference>, ViewFrames.SketchableView view, ITraversable element)? getBothEndsOletDefinition()
        {
            (List<IDimensionableReference>, ViewFrames.SketchableView view, ITraversable element)? results = null;
            var dimensionableReferences = new List<IDimensionableReference>();
            // Only the first reference of each olet is used; olets without references are skipped.
            foreach (var oLet in _oLets)
            {
                var oletDimensionableReferences = GetDimensionableReferences(oLet);
                if (oletDimensionableReferences is null || oletDimensionableReferences.Count == 0)
                {
                    continue;
                }
                var connectionDimensionableReference = oletDimensionableReferences.FirstOrDefault();
                if (isDisconnectedOLet(oLet))
                {
                    updateDiscconectedOletReferencePoint(oLet, _dimensionedStraight);
                }

                dimensionableReferences.Add(connectionDimensionableReference);
            }

            // Every reference of the straight is appended after the olet references, so one chain
            // spans the olets and the straight's points.
            var straationingPointReferences = GetDimensionableReferences(_dimensionedStraight);

            dimensionableReferences.AddRange(straationingPointReferences);

            // A chain that has olet references but no straight reference is rejected with null.
            if (dimensionableReferences.Any(x => x.Element is Elements.BIMProElement bimProE && bimProE.IsOLet))
            {
                if (!dimensionableReferences.Any(x => x.Element is Elements.BIMProElement bimProE && bimProE.IsStraight))
                {
                    return results;
                }
            }



            results = new(dimensionableReferences, SketchableView, _dimensionedStraight);
            return results;
        }

        private (List<IDimensionableReference>, ViewFrames.SketchableView view, ITraversable element)? getSameEndOletDefinition()
        {
            (List<IDimensionableReference>, ViewFrames.SketchableView view, ITraversable element)? results = null;
            // Each olet is measured to the straight's first reference, which is taken once before
            // the loop.
            var straightConnectiondimensionableReference = GetDimensionableReferences(_dimensionedStraight).FirstOrDefault();

            foreach (var oLet in _oLets)
            {
                var oletDimensionableReferences = GetDimensionableReferences(oLet);
                if (oletDimensionableReferences is null || oletDimensionableReferences.Count == 0)
                {
                    continue;
                }
                var oletConnectionDimensionableReference = oletDimensionableReferences.FirstOrDefault();
                if (isDisconnectedOLet(oLet))
                {
                    updateDiscconectedOletReferencePoint(oLet, _dimensionedStraight);
                }

                var dimensionableReferences = new List<IDimensionableReference> { oletConnectionDimensionableReference, straightConnectiondimensionableReference };
                // results is overwritten on each pass, so only the pair for the last olet with
                // references is returned. When no olet qualifies, null is returned.
                results = (dimensionableReferences, SketchableView, straightConnectiondimensionableReference.Element as Elements.BIMProElement);
            }

            return results;
        }

        private (List<IDimensionableReference>, ViewFrames.SketchableView view, ITraversable element)? getNearestEndOletDefinition()
        {
            (List<IDimensionableReference>, ViewFrames.SketchableView view, ITraversable element)? results = null;
            foreach (var oLet in _oLets)
            {
                var oletDimensionableReferences = GetDimensionableReferences(oLet);
                if (oletDimensionableReferences is null || oletDimensionableReferences.Count == 0)
                {
                    continue;
                }
                var oletConnectionDimensionableReference = oletDimensionableReferences.FirstOrDefault();

                if (isDisconnectedOLet(oLet))
                {
                    updateDiscconectedOletReferencePoint(oLet, _dimensionedStraight);
                }

                // The straight's references are fetched again for each olet, and the first one is
                // the default end.
                var straightDimensionableReferences = GetDimensionableReferences(_dimensionedStraight);
                var straightDimensionableReference = straightDimensionableReferences.FirstOrDefault();

                // The far end comes from the straight's own DimensionableReferences list, falling
                // back to the origin when that list is empty.
                var endCoord = _dimensionedStraight.DimensionableReferences
                 ?.LastOrDefault()
                 ?.Coord
                 ?? Vector3.Zero;

                // Switches to the far end when the olet is nearer to it. An olet at 9 along a
                // straight with ends at 0 and 10 gives 1 < 9, so the last reference is used.
                if (oletConnectionDimensionableReference.Coord.DistanceTo(endCoord) < oletConnectionDimensionableReference.Coord.DistanceTo(straightDimensionableReference.Coord))
                {
                    // If the olet coincides with the far end within 1e-9, the first reference is
                    // kept, so the two points are not the same.
                    straightDimensionableReference = (oletConnectionDimensionableReference.Coord.DistanceTo(endCoord) > 1e-9)
                        ? straightDimensionableReferences.LastOrDefault()
                        : straightDimensionableReferences.FirstOrDefault();
                }


                var dimensionableReferences = new List<IDimensionableReference>
                {
                    oletConnectionDimensionableReference,
                    straightDimensionableReference
                };

                // As in the same-end case, only the last olet's pair survives the loop. The
                // element returned is the one that owns the chosen straight reference.
                results = (dimensionableReferences, SketchableView, straightDimensionableReference.Element as Elements.BIMProElement);
            }
            return results;
        }

        /// <summary>
        /// An olet counts as disconnected when none of its connectors is of the Curve type.
        /// </summary>
        private static bool isDisconnectedOLet(Elements.BIMProElement oLet)
        {
            return oLet.ConnectorDatas.FirstOrDefault(x => x.RevitConnectorType == BradeLia.Common.Enumerations.RevitConnectorType.Curve) is null;
        }
    }
}
