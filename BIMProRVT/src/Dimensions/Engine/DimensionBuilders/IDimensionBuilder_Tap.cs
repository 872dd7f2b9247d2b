/*
 * Turns a straight and the taps on it into dimension definitions. buildEmptyDimensionDefinitions
 * takes the first straight among the elements and, by the rule's StraightEndToDimension, pairs
 * each tap's first reference with a nearby straight end or with one shared end, or puts every tap
 * and all straight references into one definition. Subclasses supply
 * updateRectangularDuctStraightReference, which may replace the straight-side reference before
 * use. The plane and text-line hooks read DimensionedStraight, which this class never assigns, so
 * it must be set before they run.
 */
using Dimensions.DimensionRules;
using Elements;
using BradeLia.Common.Interfaces;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ViewFrames;

namespace Dimensions.Engine.DimensionBuilders
{
    internal abstract class IDimensionBuilder_Tap : IDimensionBuilder
    {
        public IDimensionBuilder_Tap(IEnumerable<BIMProElement> elementsToDimension, IDimensionRule dimensionOptions, SketchableView sketchableView, Creation.ObjectPool<BradeLia.Data.ITraversable> elementPool) : base(elementsToDimension, dimensionOptions, sketchableView, elementPool)
        {
        }

        /// <summary>
        /// Hides the base Rule with the tap type; a missing or differently typed base rule yields a
        /// fresh DimensionRule_Taps, so the end choice falls back to its default instead of failing
        /// on null.
        /// </summary>
        public new DimensionRule_Taps Rule
        {
            get
            {
                return base.Rule as DimensionRule_Taps ?? new DimensionRule_Taps();
            }
        }


        internal BIMProElement DimensionedStraight { get; set; }


        /// <summary>
        /// Returns null rather than an empty list when there is no straight or it has no
        /// references; callers must handle both.
        /// </summary>
        protected override List<DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            return getDimensionablePair();
        }

        /// <summary>
        /// Left empty because each DimensionDefinition already receives its references when
        /// getDimensionablePair constructs it.
        /// </summary>
        protected override void DefineDimensionableReferences(DimensionDefinition definition)
        {
        }

        /// <summary>
        /// In a 3D view the plane passes through the straight's origin with its upward direction as
        /// normal; other views use the view's own plane.
        /// </summary>
        protected override void DefinePlane(DimensionDefinition definition)
        {
            definition.Plane = _is3dView ? PlaneFunctions.CreatePlane_ByNormalAndOrigin(DimensionedStraight.Basis.UpwardDirection, DimensionedStraight.Basis.Origin) : _viewPlane;
        }

        protected override void DefineTextLine(DimensionDefinition definition)
        {
            definition.TextLine = new InfiniteLine(DimensionedStraight.Center.AsVector3().Value, DimensionedStraight.Basis.OutwardDirection);
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition definition)
        {
            // If the plane's outward direction lies within 0.1 degree (about 0.00175 radians) of
            // the text line, offsetting along it would run along the line, so the upward direction
            // is taken instead.
            var textOffset = LogicalFunctions.IsParallelTo(PlaneFunctions.GetOutwardDirection(definition.Plane), definition.TextLine.Direction, 0.1 * Math.PI / 180)
                           ? PlaneFunctions.GetUpwardDirection(definition.Plane)
                           : PlaneFunctions.GetOutwardDirection(definition.Plane);

            definition.TextLineOffsetDirection = textOffset;
        }



        private List<DimensionDefinition> getDimensionablePair()
        {
            var definitions = new List<DimensionDefinition>();

            // Only the first straight found is dimensioned; any further straights in the set are
            // ignored.
            var straight = _elementsToDimension.OfType<BIMProElement>().FirstOrDefault(x => x.IsStraight);
            if (straight == null) return null;
            if (straight.DimensionableReferences == null || straight.DimensionableReferences.Count() == 0) return null;

            var taps = _elementsToDimension.OfType<BIMProElement>().Where(p => p.IsTap);
            if (Rule.StraightEndToDimension == Common.Enumerations.DimensionedEndOfStraight.NearestEnd)
            {
                foreach (var tap in taps)
                {
                    if (tap.DimensionableReferences == null || tap.DimensionableReferences.Count() == 0) continue;

                    var elementReference = GetDimensionableReferences(tap).FirstOrDefault();
                    var straightReference = GetDimensionableReferences(straight).FirstOrDefault();

                    // startReference holds the straight's last raw reference; the check above
                    // guarantees one exists, so the Vector3.Zero fallback is not reached here.
                    var startReference = straight.DimensionableReferences?.LastOrDefault();
                    var startReferenceCoord = startReference != null ? startReference.Coord : Vector3.Zero;
                    // Example: straight ends at x=0 and x=10, tap at x=8: distance 2 to the last
                    // end beats 8 to the first, so the last end is chosen; a tap at x=3 (7 against
                    // 3) keeps the first end.
                    if (elementReference.Coord.DistanceTo(startReferenceCoord) <
                        elementReference.Coord.DistanceTo(straightReference.Coord))
                    {
                        // A tap lying on that last end (within 1e-9) is measured to the first end
                        // instead, so the pair is not zero length.
                        if (elementReference.Coord.DistanceTo(startReferenceCoord) <= 0.000000001)
                        {
                            straightReference = GetDimensionableReferences(straight).FirstOrDefault();
                        }
                        else
                        {
                            straightReference = GetDimensionableReferences(straight).LastOrDefault();
                        }
                    }

                    // The subclass adjusts the straight end against this tap, and the definition
                    // is owned by whatever element the adjusted reference points to.
                    var closestStraightPoint = updateRectangularDuctStraightReference(straight, straightReference, elementReference);
                    var dimensions = new List<IDimensionableReference> { elementReference, closestStraightPoint };
                    definitions.Add(new DimensionDefinition(closestStraightPoint.Element as BIMProElement, dimensions, SketchableView)); 

                }
            }
            else if (Rule.StraightEndToDimension == Common.Enumerations.DimensionedEndOfStraight.SameEnd)
            {
                // Every tap measures to the one end chosen with the first tap that has references,
                // so all dimensions share a single datum.
                var straightReference = GetDimensionableReferences(straight).FirstOrDefault();
                var elementReference = GetDimensionableReferences(taps.FirstOrDefault(x => x.DimensionableReferences?.Count() > 0)).FirstOrDefault();

                //This needs to be before else the straight reference is updated by the above function
                straightReference = updateRectangularDuctStraightReference(straight, straightReference, elementReference);

                foreach (var tap in taps)
                {
                    if (tap.DimensionableReferences == null || tap.DimensionableReferences.Count() == 0) continue;

                    elementReference = GetDimensionableReferences(tap).FirstOrDefault();

                    // Each tap yields its own two-reference definition, owned by the element of
                    // the shared straight reference.
                    var dimensions = new List<IDimensionableReference> { elementReference, straightReference };
                    definitions.Add(new DimensionDefinition(straightReference.Element as BIMProElement, dimensions, SketchableView));
                }
            }
            else if (Rule.StraightEndToDimension == Common.Enumerations.DimensionedEndOfStraight.BothEnds)
            {
                // BothEnds builds one definition holding the first reference of every tap that has
                // references, followed by the adjusted form of each raw straight reference.
                var dimensionableReferences = new List<IDimensionableReference>();
                foreach (var tap in taps)
                {
                    if (tap.DimensionableReferences == null || tap.DimensionableReferences.Count() == 0) continue;

                    var elementReference = GetDimensionableReferences(tap).FirstOrDefault();
                    dimensionableReferences.Add(elementReference);
                }

                {
                    //This needs to be before else the straight reference is updated by the above function
                    var elementReference = GetDimensionableReferences(taps.FirstOrDefault(x => x.DimensionableReferences?.Count() > 0)).FirstOrDefault();
                    // Each straight end is adjusted against the first tap that has references only,
                    // not against every tap.
                    foreach (var straightCoordinateToLink in straight.DimensionableReferences)
                    {
                        var straightReference = updateRectangularDuctStraightReference(straight, straightCoordinateToLink, elementReference);
                        dimensionableReferences.Add(straightReference);
                    }

                    // If tap references exist but adjustment left none belonging to a straight,
                    // the still-empty list is returned; with no tap references at all, the
                    // definition holds straight references only.
                    if (dimensionableReferences.Any(x => x.Element is BIMProElement bpElementX && bpElementX.IsTap))
                    {
                        if (!dimensionableReferences.Any(x => x.Element is BIMProElement bpElementX && bpElementX.IsStraight))
                        {
                            return definitions;
                        }
                    }
                    definitions.Add(new DimensionDefinition(straight, dimensionableReferences, SketchableView));
                }
            }
            return definitions;
        }

        /// <summary>
        /// Called with the first tap's reference for SameEnd and BothEnds (null when no tap has
        /// one), but with each tap's own reference for NearestEnd.
        /// </summary>
        protected internal abstract IDimensionableReference updateRectangularDuctStraightReference(BIMProElement straight, IDimensionableReference _straightReference, IDimensionableReference tapReference);
    }
}
