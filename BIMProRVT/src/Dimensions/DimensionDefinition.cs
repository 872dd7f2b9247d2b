/*
 * Describes one dimension to be placed in a sketchable view: the references it spans, the element
 * being dimensioned, the view plane and the line that carries its text. References are stored as
 * given and re-sorted along the view's right direction on every read, so the left and right ends,
 * the length and the text all follow the view's orientation. Identity comes from a Guid, which
 * Equals and GetHashCode use, while IsReferenceListEquivalentTo compares what the references
 * contain. Helpers build the segment text, estimate how far the text sits from the element, and
 * test whether two dimension lines cross.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Common.Interfaces;
using BradeLia.Maths.Units;
using BradeLia.Common.Enumerations;

namespace Dimensions
{
    internal class DimensionDefinition
    {

        // the main Axes for the dimension
        List<IDimensionableReference> leftToRightReferences;
        Lazy<(GroupingLine, int)> grouping;
        public Dimensions.Engine.DimensionBuilders.IDimensionBuilder Builder { get; set; }
        public string DimensionBuilder { get; set; }

        public Guid Id { get; protected set; }

        /// <summary>
        /// Each read sorts the stored list along ViewRightDirection and returns a new list, so
        /// adding to or removing from the result leaves the stored references unchanged. A null
        /// stored list gives null.
        /// </summary>
        public List<IDimensionableReference> LeftToRightReferences 
        {
            get
            {
                return leftToRightReferences?.SortAlongLine(ViewRightDirection, p => p.Coord).ToList();              
            }
            set
            {
                leftToRightReferences = value;
            }
        }

        /// <summary>
        /// Re-sorts on every access. It is null when the list is null or empty.
        /// </summary>
        public IDimensionableReference LeftReference
        {
            get
            {
                return LeftToRightReferences?.FirstOrDefault();                
            }
        }

        public IDimensionableReference RightReference
        {
            get
            {
                return LeftToRightReferences?.LastOrDefault();               
            }
        }


        public Vector3 ViewUpDirection
        {
            get
            {
                return SketchableView.UpDirection;
            }
        }

        public Vector3 ViewRightDirection
        {
            get
            {
                return SketchableView.RightDirection;
            }
        }

        public VectorBasis Basis { get; set; }

        /// <summary>
        /// The Element being dimensioned 
        /// </summary>
        public Elements.BIMProElement DimensionedElement { get; set; }

        public double LengthX { get; set; }
        public double LengthY { get; set; }
        public double LengthZ { get; set; }

        public ViewFrames.SketchableView SketchableView { get; set; }
        public IMSuiteLine Dimension { get; set; }

        public double ShortCurveTolerance { get; set; }

        public System.Numerics.Plane Plane { get; set; }

        /// <summary>
        /// Projects both end coordinates onto Plane and measures the distance between them, so any
        /// offset out of the plane is ignored. It returns 0 when either end is missing.
        /// </summary>
        public float Length
        {
            get
            {
                if (LeftReference != null && RightReference != null)
                {
                    var _plane = Plane;
                    return LeftReference.Coord.ProjectOnto(Plane).DistanceTo(RightReference.Coord.ProjectOnto(Plane));
                }
                return 0;
            }
        }

        InfiniteLine _textLine;
        public InfiniteLine TextLine
        {
            get
            {
                return _textLine;
            }
            set
            {
                _textLine = value;
            }
        }

        public bool IsReversed { get; set; }
        public Vector3 TextLineOffsetDirection { get; set; } 
      

        /// <summary>
        /// Chains to the view constructor first, then gives the definition a new Guid.
        /// </summary>
        public DimensionDefinition(Elements.BIMProElement dimensionedElement, List<IDimensionableReference> dimensionableReferences, ViewFrames.SketchableView sketchableView) : this(sketchableView)
        {
            this.Id = Guid.NewGuid();
            DimensionedElement = dimensionedElement;
            LeftToRightReferences = dimensionableReferences;
        }

        public DimensionDefinition(ViewFrames.SketchableView sketchableView)
        {
            this.SketchableView = sketchableView;            
        }


        /// <summary>
        /// Equality is by Id only, so two definitions with identical references are still unequal
        /// here. Use IsReferenceListEquivalentTo or DimensionDefinition_Comparer to compare
        /// content.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DimensionDefinition;

            if (other == null)
            {
                return false;
            }

            return this.Id == other.Id;
        }

        /// <summary>
        /// The counts must match, then every reference here needs some equivalent in other. Matches
        /// are not paired one to one, so [A, A, B] against [A, B, B] passes.
        /// </summary>
        internal bool IsReferenceListEquivalentTo(DimensionDefinition other)
        {
            if (this.LeftToRightReferences.Count != other.LeftToRightReferences.Count)
            {
                return false;
            }

            var result = true;

            foreach (var _ref in this.LeftToRightReferences)
            {
                if (!other.LeftToRightReferences.Any(x => x.IsEquivalentTo(_ref)))
                {
                    return false;
                }
            }

            return result;
        }


        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public string GetText()
        {
            return GetSegmentText(this.LeftReference, this.RightReference, false);
        }

        /// <summary>
        /// Returns null if either end is missing. TextLine must be set before this is called. The
        /// text line's direction is flattened into the view plane and snapped to the nearest
        /// direction parallel to ViewRightDirection. For a chain, the order flips when that
        /// direction differs from right within 0.1; otherwise IsReversed decides. For example, ends
        /// A and B give "A - B", or "B - A" when reversed.
        /// </summary>
        public string GetSegmentText(IDimensionableReference leftReference, IDimensionableReference rightReference, bool isChain)
        {
            if (leftReference == null || rightReference == null)
            {
                return null;
            }

            var normalizedDirection = TextLine.Direction.DirectionInPlane(this.SketchableView.Plane).GetNearestParallelDirection(ViewRightDirection);
            var dimensionIsReversed = isChain ? !normalizedDirection.IsAlmostEqualTo_Direction(ViewRightDirection, 0.1) : IsReversed;

            return dimensionIsReversed ? rightReference.GetText() + " - " + leftReference.GetText() : leftReference.GetText() + " - " + rightReference.GetText();
        }


        /// <param name="textToElementDistance">Measured in imperial feet</param>
        public double? GetTextToElementDistance(double textToElementDistance, int scale, Dimensions.Common.Interfaces.IMSUITE_DimensionType dimensionType)
        {
            // Takes half the widest end size: the larger diameter when the left end is round,
            // otherwise the largest width or height of either end. It adds the text distance, text
            // size and text offset, each multiplied by scale, then multiplies the sum by 1.25.
            // Example: a width of 1, distance 0.01, scale 48, size 0.01 and offset 0.005 give (0.5
            // + 0.48 + 0.48 + 0.24) × 1.25 = 2.125. Both references must be present.
            double element_max_width;
            if (LeftReference.Shape == ConnectorShape.Round)
            {
                element_max_width = Math.Max(LeftReference.Diameter, RightReference.Diameter);
            }
            else
            {
                element_max_width = Math.Max(Math.Max(LeftReference.Width, LeftReference.Height),
                                             Math.Max(RightReference.Width, RightReference.Height));
            }

            return ((0.5 * element_max_width) + (textToElementDistance * scale) + dimensionType.TextSize * scale +
                    dimensionType.TextOffset * scale) * 1.25; // * 1.25 to ensure that there is enough spacing
        }

        /// <summary>
        /// Turns each dimension into a segment. An InfiniteLine becomes a segment running from its
        /// origin along its direction for that definition's Length. Any Dimension that is neither
        /// kind leaves the segment null, and the result is false.
        /// </summary>
        public bool IntersectsDimLine(DimensionDefinition other)
        {
            if (this == null || this.Dimension == null || other.Dimension == null)
            {
                return false;
            }

            LineSegment thisLineSegment = null;

            if (Dimension is InfiniteLine)
            {
                var line = Dimension as InfiniteLine;
                var start = line.Origin;
                var end = Vector3.Add(line.Origin, Vector3.Multiply(line.Direction, Length));

                var distance = start.DistanceTo(end);
                // A segment no longer than ShortCurveTolerance ends the test with false. For
                // example, Length 0 gives a distance of 0.
                if (distance <= ShortCurveTolerance)
                {
                    return false;
                }

                thisLineSegment = new LineSegment(start, end);



            }
            else if (Dimension is LineSegment)
            {
                thisLineSegment = (Dimension as LineSegment);
            }


            LineSegment otherLineSegment = null;

            if (other.Dimension is InfiniteLine)
            {
                var line = other.Dimension as InfiniteLine;
                var start = line.Origin;
                var end = Vector3.Add(line.Origin, Vector3.Multiply(line.Direction, other.Length));

                var distance = start.DistanceTo(end);
                // This definition's ShortCurveTolerance is applied to the other dimension as well.
                if (distance <= ShortCurveTolerance)
                {
                    return false;
                }

                otherLineSegment = new LineSegment(start, end);
            }
            else if (other.Dimension is LineSegment)
            {
                otherLineSegment = (other.Dimension as LineSegment);
            }


            return (thisLineSegment != null && otherLineSegment != null && thisLineSegment.isIntersect(otherLineSegment));
        }
    }
}
