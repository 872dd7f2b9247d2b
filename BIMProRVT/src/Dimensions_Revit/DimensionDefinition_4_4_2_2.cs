/*
 * Holds one planned dimension for an element in a Revit view: its references, an optional
 * projection plane, its text and element lines, and the placed Revit Dimension once one is
 * attached. References are stored unsorted and re-sorted along the view's right direction on every
 * read, so LeftReference, RightReference, Length, ReferenceArray and the text all follow that
 * order. Comparison helpers decide whether two definitions describe the same dimension or whether
 * their lines cross. Equality and hashing rest only on Id, which the first constructor assigns.
 * IntersectsDimLine and Overlaps need a Dimension attached through SetDimension or the second
 * constructor.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Interfaces;
using Dimensions_Revit.Engine.DimensionBuilders;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Views;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit
{
    internal class DimensionDefinition_4_4_2_2
    {
        public IDimensionBuilder_4_4_2_2 Builder { get; set; }
        public string DimensionBuilder { get; set; }
        /// <summary>
        /// Raw list in insertion order; RemoveReferences edits it directly, while readers go
        /// through the sorted property.
        /// </summary>
        private List<DimensionableReference_4_4_2_2> leftToRightReferences;
        private Line _textLine;

        public Dimension Dimension { get; private set; }
        public VectorBasis Basis { get; set; }
        public Guid Id { get; private set; }
        public DimensionableReference_4_4_2_2 LeftReference => LeftToRightReferences?.FirstOrDefault();


        public DimensionableReference_4_4_2_2 RightReference => LeftToRightReferences?.LastOrDefault();

        public List<DimensionableReference_4_4_2_2> LeftToRightReferences
        {
            get
            {
                // Sorts on each read and returns a new list, so changes to the returned list do
                // not reach the stored references. It needs SketchableView set, since
                // ViewRightDirection reads its view. With right direction +X, references at x=5
                // and x=1 come back as 1 then 5.
                return leftToRightReferences
                   ?.SortAlongLine(ViewRightDirection, x => x.Coord)?.ToList();
            }
            set
            {
                leftToRightReferences = value;
            }
        }

        public BIMProElement_Revit DimensionedElement { get; set; }

        internal bool IsReferenceListEquivalentTo(DimensionDefinition_4_4_2_2 other)
        {
            if (LeftToRightReferences.Count != other.LeftToRightReferences.Count) return false;

            var any_not_equal = true;
            // Matching ignores order and runs one way: each reference here must find some
            // equivalent in other.
            foreach (var _ref in LeftToRightReferences)
            {
                if (!other.LeftToRightReferences.Any(x => x.IsEquivalentTo(_ref)))
                {
                    return false;
                }
            }
            return any_not_equal;
        }


        /// <summary>
        /// With a Plane, both ends are projected first, so any offset along the plane normal is
        /// dropped. For ends (0,0,0) and (3,4,2) on an XY plane this gives 5, and without a plane
        /// it gives sqrt(29). It is 0 when either end is missing.
        /// </summary>
        public double Length => LeftReference != null && RightReference != null
            ? Plane != null
            ? ViewUtils_4_4_2_2.ProjectOnto(Plane, LeftReference.Coord).DistanceTo(ViewUtils_4_4_2_2.ProjectOnto(Plane, RightReference.Coord))
            : LeftReference.Coord.DistanceTo(RightReference.Coord)
            : 0;

        public double GetLengthInView(SketchableView_4_4_2_2 sketchableView)
        {
            // Without a Plane, it projects onto a plane normal to the view direction through the
            // element's centre. Unlike Length, it does not guard against missing end references.
            var projectionPlane = Plane;
            if (projectionPlane == null)
            {
                projectionPlane = PlaneExtensions.CreateByNormalAndOrigin_Safe(sketchableView.View.ViewDirection, DimensionedElement.CenterXYZ);
            }

            return ViewUtils_4_4_2_2.ProjectOnto(projectionPlane, LeftReference.Coord).DistanceTo(ViewUtils_4_4_2_2.ProjectOnto(projectionPlane, RightReference.Coord));
        }
        Lazy<System.ValueTuple<GroupingLine, int>> grouping;

        public XYZ ViewUpDirection => SketchableView.View.UpDirection;

        public XYZ ViewRightDirection => SketchableView.View.RightDirection;
        public SketchableView_4_4_2_2 SketchableView { get; set; }
        /// <summary>
        /// Plane to project stuff onto before placenment
        /// </summary>
        public Plane Plane { get; set; }

        /// <summary>
        /// Line along between LeftReference.Coord and RightReference.Coord
        /// </summary>
        public Line TextLine
        {
            // Stored unprojected and projected on each read, so a later change to Plane also
            // changes what this returns.
            get => Plane != null ? _textLine.ProjectIntoPlane_DoublePrecision(Plane) : _textLine;
            set { _textLine = value; }
        }

        /// <summary>
        /// Direction from ElementLine to TextLine
        /// </summary>
        public XYZ TextLineOffsetDirection { get; set; }

        /// <summary>
        /// Line through the "LEG" of "LT shape".
        /// </summary>
        public Line ElementLine { get; set; }


        /// <summary>
        /// Rebuilt from the sorted references on every read.
        /// </summary>
        public ReferenceArray ReferenceArray => getRefArray(LeftToRightReferences);

        private static ReferenceArray getRefArray(List<DimensionableReference_4_4_2_2> references)
        {
            var output = new ReferenceArray();
            foreach (var _ref in references)
            {
                // References without a Revit Reference are skipped, so the array can hold fewer
                // entries than LeftToRightReferences.
                if (_ref?.Reference is null)
                {
                    continue;
                }
                output.Append(_ref.Reference);
            }

            return output;
        }
        public bool IsReversed { get; set; } = false;

        public DimensionDefinition_4_4_2_2(BIMProElement_Revit dimensionedElement, List<DimensionableReference_4_4_2_2> dimensionableReferences, SketchableView_4_4_2_2 sketchableView)
        {
            // A fresh Guid per instance means two definitions built from the same references are
            // still unequal under Equals.
            Id = Guid.NewGuid();
            SketchableView = sketchableView;
            DimensionedElement = dimensionedElement;
            LeftToRightReferences = dimensionableReferences;
        }

        public DimensionDefinition_4_4_2_2(ViewFrames_Revit.ISketchableView view, Dimension dimension)
        {
            // Accepts either view type and wraps a SketchableView_Revit's view. Any other view
            // leaves SketchableView null, and then the direction properties cannot be read.
            SketchableView = view as SketchableView_4_4_2_2 ?? (view as ViewFrames_Revit.SketchableView_Revit is { } sk ? new SketchableView_4_4_2_2(sk.View) : null);
            Dimension = dimension;
        }

        /// <summary>
        /// Identity by Id only. Geometric sameness is tested by IsEquivalentTo.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DimensionDefinition_4_4_2_2 definition && Id == definition.Id;
        }

        public bool IsEquivalentTo(DimensionDefinition_4_4_2_2 _other)
        {
            // Counts and Length must be exactly equal, and the text lines must be parallel, before
            // any point comparison.
            if (_other.LeftToRightReferences.Count != LeftToRightReferences.Count || _other.Length != Length || !_other.TextLine.Direction.IsParallelTo(TextLine.Direction))
            {
                return false;
            }

            // Both sets are projected onto this definition's TextLine, so offsets across the line
            // do not matter. Every projected point of other must then lie close to some point
            // here.
            var _projectedCoords_this = LeftToRightReferences.Select(x => x.Coord.ProjectOnto(TextLine)).ToList();

            var _projectedCoords_other = _other.LeftToRightReferences.Select(x => x.Coord.ProjectOnto(TextLine)).ToList();

            return _projectedCoords_other.All(x => _projectedCoords_this.Any(y => y.IsAlmostEqualTo(x)));
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public DimensionableReference_4_4_2_2 GetDimensionableReference(Reference reference, Document doc)
        {
            // References are matched by their stable representation strings in doc. This returns
            // null when none matches.
            return LeftToRightReferences.FirstOrDefault(p => p.Reference.ConvertToStableRepresentation(doc).Equals(reference.ConvertToStableRepresentation(doc)));
        }

        public double? GetTextToElementDistance(double textToElementDistance, int scale, IMSUITE_DimensionType dimensionType)
        {
            double elementSize;
            // The shape is read from LeftReference only. Round uses the larger diameter of the two
            // ends; otherwise the largest width or height of either end is used.
            if (this.LeftReference.Shape == ConnectorProfileType.Round)
            {
                elementSize = Math.Max(LeftReference.Diameter, RightReference.Diameter);
            }
            else
            {
                elementSize = Math.Max(Math.Max(this.LeftReference.Width, LeftReference.Height), Math.Max(RightReference.Width, RightReference.Height));
            }
            // For example, elementSize 2, textToElementDistance 0.1, scale 10, TextSize 0.01 and
            // TextOffset 0.005 give (1 + 1 + 0.1 + 0.05) * 1.25 = 2.6875.
            var testToElementDistance = ((0.5 * elementSize + textToElementDistance * scale)
                            + dimensionType.TextSize * scale
                            + dimensionType.TextOffset * scale)
                            * 1.25; // in case of condensed dims
            return testToElementDistance;
        }

        public string GetSegmentText(DimensionableReference_4_4_2_2 leftReference, DimensionableReference_4_4_2_2 rightReference, bool isChain)
        {
            if (leftReference == null || rightReference == null)
            {
                return null;
            }

            // For chain segments, the direction is read from the text line's in-plane direction,
            // snapped to the nearest parallel axis and compared with view right. Single dimensions
            // use the IsReversed flag instead.
            var isRightToLeft = isChain
                   ? !TextLine.Direction.DirectionInPlane(SketchableView.Plane).GetNearestParallelDirection(ViewRightDirection).IsAlmostEqualTo(ViewRightDirection, tolerance: 0.1) // relaxed tolerance
                   : IsReversed;

            return isRightToLeft
                ? rightReference.GetText() + " - " + leftReference.GetText()
                : leftReference.GetText() + " - " + rightReference.GetText();
        }

        public string GetText()
        {
            return GetSegmentText(LeftReference, RightReference, false);
        }

        public bool IntersectsDimLine(DimensionDefinition_4_4_2_2 other)
        {
            // Only dimensions whose curve is a Line are compared; anything else gives false.
            if (this == null || other == null || this.Dimension == null || other.Dimension == null || this.Dimension.Curve == null || other.Dimension.Curve == null || !(this.Dimension.Curve is Line line) || !(other.Dimension.Curve is Line otherLine))
                return false;

            var origin1 = line.Origin;
            // Each segment runs from the dimension line's origin along its direction for this
            // definition's Length. Segments at or below Revit's short curve tolerance return false
            // before CreateBound is reached.
            var endPoint1 = line.Origin.Add(line.Direction.Multiply(this.Length));
            if (origin1.DistanceTo(endPoint1) <= this.Dimension.Document.Application.ShortCurveTolerance)
                return false;

            var curve1 = Line.CreateBound(origin1, endPoint1);
            var otherOrigin = otherLine.Origin;
            var otherEndPoint = otherLine.Origin.Add(otherLine.Direction.Multiply(other.Length));
            if (otherOrigin.DistanceTo(otherEndPoint) <= this.Dimension.Document.Application.ShortCurveTolerance)
                return false;

            var curve2 = Line.CreateBound(otherOrigin, otherEndPoint);
            // Only a plain Overlap counts here; Subset or Superset results give false.
            return curve1.Intersect((Curve)curve2) == SetComparisonResult.Overlap;
        }
        public bool Overlaps(DimensionDefinition_4_4_2_2 other)
        {
            if (this == null || other == null || this.Dimension == null || other.Dimension == null || this.Dimension.Curve == null || other.Dimension.Curve == null || !(this.Dimension.Curve is Line) || !(other.Dimension.Curve is Line))
                return false;

            // The dimension curves serve only as a guard. The segments compared are built from the
            // left and right reference coordinates.
            var curve1 = Line.CreateBound(this.LeftReference.Coord, this.RightReference.Coord);
            var curve2 = Line.CreateBound(other.LeftReference.Coord, other.RightReference.Coord);
            var result = curve1.Intersect((Curve)curve2);
            // Overlap returns true, and Subset or Superset return true only when both ends of one
            // segment lie within 1E-09 of the other. Disjoint segments and any other result give
            // false.
            if (result == SetComparisonResult.Overlap)
                return true;
            if (result == SetComparisonResult.Subset || result == SetComparisonResult.Superset)
            {
                if (curve2.Distance(curve1.GetEndPoint(0)) < 1E-09 && curve2.Distance(curve1.GetEndPoint(1)) < 1E-09 || curve1.Distance(curve2.GetEndPoint(0)) < 1E-09 && curve1.Distance(curve2.GetEndPoint(1)) < 1E-09)
                    return true;
            }
            return false;
        }

        public void SetDimension(Dimension dimension)
        {
            this.Dimension = dimension;
        }

        public void FlipDimensionDirection()
        {
            var flippedRefArray = new ReferenceArray();
            var iter = this.ReferenceArray.ReverseIterator();
            while (iter.MoveNext())
            {
                if (iter.Current != null)
                    flippedRefArray.Append(iter.Current as Reference);
            }

            // Both lines keep their origins, reverse their directions and become unbound, which
            // flips the side toward which TextLineOffsetDirection-based placement reads the lines.
            var cwLine = Line.CreateUnbound(this.ElementLine.Origin, this.ElementLine.Direction.Negate());
            var textLine = Line.CreateUnbound(this.TextLine.Origin, this.TextLine.Direction.Negate());
            this.ElementLine = cwLine;
            this.TextLine = textLine;
        }

        public void RemoveReferences(List<DimensionableReference_4_4_2_2> referencesToRemove)
        {
            foreach (var ref_ in referencesToRemove)
            {
                // Works on the raw list using the references' own equality. References that are
                // not present are ignored.
                if (this.leftToRightReferences.Contains(ref_))
                    this.leftToRightReferences.Remove(ref_);
            }
        }
    }
}
