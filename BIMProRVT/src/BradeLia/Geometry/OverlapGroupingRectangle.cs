/*
 * Models an axis-aligned rectangle with vertical and horizontal tolerances, where two rectangles
 * count as equal when they overlap. Equality-based grouping can then gather rectangles that touch
 * or nearly touch. The constructor normalises any two opposite corners, and the edge properties
 * are computed from them. Both equality paths go through areOverlapping, and Merge collapses a
 * group into its bounding rectangle.
 */
using BradeLia.Maths;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BradeLia.Geometry
{
    [Obsolete("Use a new container object with GroupingLines instead")]
    public readonly struct OverlapGroupingRectangle : IEqualityComparer<OverlapGroupingRectangle>
    {
        /// <summary>
        /// After construction LeftTop always holds the smaller X and larger Y, and RightBottom the
        /// larger X and smaller Y.
        /// </summary>
        public readonly Vector2 LeftTop, RightBottom;
        public readonly float VerticalTolerance, HorizontalTolerance;

        public float Left
        {
            // Because the corners are normalised, this equals LeftTop.X; for X values 2 and 6 the
            // centre is 4, the width 4, and Left is 2.
            get { return ((LeftTop.X + RightBottom.X) / 2f) - (.5f * Width); }
        }
        public float Right
        {
            get { return ((LeftTop.X + RightBottom.X) / 2f) + (.5f * Width); }
        }
        public float Top
        {
            get { return ((LeftTop.Y + RightBottom.Y) / 2f) + (.5f * Height); }
        }
        public float Bottom
        {
            get { return ((LeftTop.Y + RightBottom.Y) / 2f) - (.5f * Height); }
        }
        public float Height
        {
            // Never negative, since the constructor places the larger Y in LeftTop.
            get { return LeftTop.Y - RightBottom.Y; }
        }
        public float HeightWithTolerance
        {
            // The tolerance is added on both sides, so a height of 3 with tolerance 0.5 gives 4.
            get { return this.Height + VerticalTolerance * 2f; }
        }
        public float Width
        {
            get { return RightBottom.X - LeftTop.X; }
        }
        public float WidthWithTolerance
        {
            get
            {
                return this.Width + this.HorizontalTolerance * 2f;
            }
        }

        /// <summary>
        /// The four edges map to corners (left, top) and (right, bottom) before the other
        /// constructor normalises them.
        /// </summary>
        public OverlapGroupingRectangle(float top, float left, float bottom, float right, float verticalTolerance, float horizontalTolerance)
            : this(new Vector2(left, top), new Vector2(right, bottom), verticalTolerance, horizontalTolerance)
        {

        }

        public OverlapGroupingRectangle(Vector2 leftTop, Vector2 rightBottom, float verticalTolerance, float horizontalTolerance)
        {
            var ps = new List<Vector2>() { leftTop, rightBottom };

            // Corners may arrive in any order; passing (5,1) and (2,4) yields LeftTop (2,4) and
            // RightBottom (5,1).
            this.LeftTop = new Vector2(ps.Min(p => p.X), ps.Max(p => p.Y));
            this.RightBottom = new Vector2(ps.Max(p => p.X), ps.Min(p => p.Y));
            this.VerticalTolerance = verticalTolerance;
            this.HorizontalTolerance = horizontalTolerance;
        }

        public override string ToString()
        {
            return "Left:" + this.Left + ", Right:" + this.Right + ", Bottom:" + this.Bottom + ", Top:" + this.Top;
        }

        public bool Equals(OverlapGroupingRectangle first, OverlapGroupingRectangle second)
        {
            // Overlap is not transitive: A can overlap B and B overlap C while A does not overlap
            // C.
            return areOverlapping(first, second);
        }

        public int GetHashCode(OverlapGroupingRectangle obj)
        {
            // A constant hash puts every value in one bucket, so hash-based collections decide
            // solely through the overlap test.
            return 0;
        }

        public override bool Equals(object obj)
        {
            // Any other type, including null, is unequal.
            if (obj is OverlapGroupingRectangle)
            {
                OverlapGroupingRectangle that = (OverlapGroupingRectangle)obj;
                return Equals(this, that);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// Both axes must match, and on each axis an edge of one rectangle must fall within
        /// the other's span, tested with the larger of the two tolerances.
        /// </summary>
        static bool areOverlapping(OverlapGroupingRectangle first, OverlapGroupingRectangle second)
        {
            var maxV = new List<float>() { first.VerticalTolerance, second.VerticalTolerance }.Max();
            var maxH = new List<float>() { first.HorizontalTolerance, second.HorizontalTolerance }.Max();

            // The third call swaps roles and tests second's left edge against first's span, which
            // covers second lying wholly inside first, where neither of first's edges would fall
            // within second.
            var A = ScalarMath.IsBetween_Inclusive(first.Left, second.Left, second.Right, maxH) ||
                ScalarMath.IsBetween_Inclusive(first.Right, second.Left, second.Right, maxH) ||
                ScalarMath.IsBetween_Inclusive(second.Left, first.Left, first.Right, maxH);

            // Same three checks on the vertical axis, using bottom and top as the span bounds.
            var B = ScalarMath.IsBetween_Inclusive(first.Top, second.Bottom, second.Top, maxV) ||
                    ScalarMath.IsBetween_Inclusive(first.Bottom, second.Bottom, second.Top, maxV) ||
                    ScalarMath.IsBetween_Inclusive(second.Bottom, first.Bottom, first.Top, maxV);

            return A && B;
        }

        public static OverlapGroupingRectangle Merge(List<OverlapGroupingRectangle> mergeable)
        {
            // An empty list makes Min throw; rectangles spanning X 0..2 and 1..5 merge to Left 0
            // and Right 5.
            var outerLeft = mergeable.Min(p => p.Left);
            var outerRight = mergeable.Max(p => p.Right);
            var outerBottom = mergeable.Min(p => p.Bottom);
            var outerTop = mergeable.Max(p => p.Top);

            // The merged rectangle keeps the loosest tolerance of the group on each axis.
            var vTolerance = mergeable.Max(p => p.VerticalTolerance);
            var hTolerance = mergeable.Max(p => p.HorizontalTolerance);

            return new OverlapGroupingRectangle(new Vector2(outerLeft, outerTop), new Vector2(outerRight, outerBottom), vTolerance, hTolerance);
        }
    }
}
