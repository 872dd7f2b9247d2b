/*
 * Detects whether two annotation placements, or a placement and a model element, cross each other
 * in the same view, using the outline lines each placement stores. Overlaps gives a yes/no answer,
 * while GetOverlapEdges also reports which of this placement's four edges are crossed and where.
 * Both compare lines pairwise with Revit's Line.Intersect. For two placements they fall back to a
 * rectangle containment test in the view plane. For model elements, the element's lines for this
 * view are computed on demand and cached on the element before comparison. Subclasses must set
 * _lines, the four edge lines and SketchableView before any of these methods runs, since each
 * dereferences them.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames_Revit;
using ViewFrames_Revit.Views;

namespace ObroLix.HELPERS.Annotations
{
    internal abstract class AvoidOverlapsPlacement
    {
        internal BIMProElement_Revit BimProElement { get; private protected set; }
        public Guid Id { get; private protected set; }
        public bool HasLeaderEnd { get; set; } = false;
        public XYZ HeadLocation { get; private protected set; }

        /// <summary>
        /// The four sides of the outline: getOverlapEdges tests crossing lines against each to
        /// choose which OverlapEdge keys to report, and IsEncompassedBy reads opposite corners from
        /// the bottom and top edges.
        /// </summary>
        private protected Line _edgeLeft;
        private protected Line _edgeRight;
        private protected Line _edgeTop;
        private protected Line _edgeBottom;

        /// <summary>
        /// Outline lines that are compared pairwise against another placement's lines or an
        /// element's view lines.
        /// </summary>
        private protected List<Line> _lines;

        public double ScaledHeight { get; private protected set; }
        public double ScaledWidth { get; private protected set; }
        internal SketchableView_Revit SketchableView { get; private protected set; }

        public override bool Equals(object obj)
        {
            // Only TagAvoidOverlapsPlacement instances can compare equal, and then only by Id; any
            // other object, including another AvoidOverlapsPlacement subclass, gives false.
            TagAvoidOverlapsPlacement tagOne = obj as TagAvoidOverlapsPlacement;
            if (tagOne == null) return false;

            return Id == tagOne.Id;
        }

        /// <summary>
        /// Strict containment test: projects the start of the bottom edge and the end of the top
        /// edge into the view plane as two opposite corners, sorts each axis into min and max, and
        /// does the same for other. For example, corners (1,1)-(2,2) inside (0,0)-(3,3) give true,
        /// but (0,1)-(2,2) give false, because a shared edge fails the strict comparisons.
        /// </summary>
        public bool IsEncompassedBy(AvoidOverlapsPlacement other)
        {
            // coordinates in V and U directions
            XYZ pt0 = ((Line)_edgeBottom).GetEndPoint(0);
            var projectionBottomLeft = ViewUtils.ProjectInto(SketchableView.Plane, pt0);
            double oneHeight = projectionBottomLeft.V;
            double oneLeft = projectionBottomLeft.U;

            XYZ pt1 = ((Line)_edgeTop).GetEndPoint(1);
            var projectionTopRight = ViewUtils.ProjectInto(SketchableView.Plane, pt1);
            double oneWidth = projectionTopRight.U;
            double oneTop = projectionTopRight.V;

            double oneMinY = 0;
            double oneMaxY = 0;

            // Sorting makes the test independent of which corner lies higher or further along the
            // plane's U and V directions.
            if (oneTop > oneHeight)
            {
                oneMaxY = oneTop;
                oneMinY = oneHeight;
            }
            else
            {
                oneMaxY = oneHeight;
                oneMinY = oneTop;
            }

            double oneMinX = 0;
            double oneMaxX = 0;

            if (oneLeft < oneWidth)
            {
                oneMinX = oneLeft;
                oneMaxX = oneWidth;
            }
            else
            {
                oneMinX = oneWidth;
                oneMaxX = oneLeft;
            }

            XYZ pt = ((Line)other._edgeBottom).GetEndPoint(0);
            // Other's corners are projected into this placement's plane, not its own; the public
            // callers here first check that both placements share a view.
            var projectionBottomLeft1 = ViewUtils.ProjectInto(SketchableView.Plane, pt);
            double twoHeight = projectionBottomLeft1.V;
            double twoLeft = projectionBottomLeft1.U;

            XYZ pt2 = ((Line)other._edgeTop).GetEndPoint(1);
            var projectionTopRight1 = ViewUtils.ProjectInto(SketchableView.Plane, pt2);
            double twoWidth = projectionTopRight1.U;
            double twoTop = projectionTopRight1.V;

            double twoMinY = 0;
            double twoMaxY = 0;

            if (twoTop > twoHeight)
            {
                twoMaxY = twoTop;
                twoMinY = twoHeight;
            }
            else
            {
                twoMaxY = twoHeight;
                twoMinY = twoTop;
            }

            double twoMinX = 0;
            double twoMaxX = 0;

            if (twoLeft < twoWidth)
            {
                twoMinX = twoLeft;
                twoMaxX = twoWidth;
            }
            else
            {
                twoMinX = twoWidth;
                twoMaxX = twoLeft;
            }
            return oneMinX > twoMinX && oneMaxX < twoMaxX && oneMaxY < twoMaxY && oneMinY > twoMinY;
        }

        /// <summary>
        /// Finds all edges where 2 elements overlap and the point where the overlaps occur. There may be multiple
        /// overlaps for each edge (i.e. top).
        /// </summary>
        /// <param name="other">A Tag or Dimension.</param>
        /// <returns></returns>
        public Dictionary<OverlapEdge, List<XYZ>> GetOverlapEdges(AvoidOverlapsPlacement other)
        {
            Dictionary<OverlapEdge, List<XYZ>> result = new Dictionary<OverlapEdge, List<XYZ>>();
            if (this == null || other == null) return result;

            // Placements in different views never overlap, so an empty dictionary is returned.
            if (SketchableView.View.Id != other.SketchableView.View.Id) return result;

            result = getOverlapEdges(other._lines);

            // if no overlap, check if dim is completely encompassed by the other
            if (result.Count == 0)
            {
                // With no crossing lines, one outline can still lie wholly inside the other. That
                // case is reported under the Encompass key, with other's head location as the only
                // point.
                if (IsEncompassedBy(other) || other.IsEncompassedBy(this))
                    result.Add(OverlapEdge.Encompass, new List<XYZ> { other.HeadLocation });
            }

            return result;
        }

        /// <summary>
        /// Finds all edges where 2 elements overlap and the point where the overlaps occur. There may be multiple
        /// overlaps for each edge (i.e. top).
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private protected Dictionary<OverlapEdge, List<XYZ>> getOverlapEdges(IEnumerable<Line> lines)
        {
            // Set of overlap types
            var setComparisonResults = new HashSet<SetComparisonResult> {SetComparisonResult.Overlap,
                SetComparisonResult.Subset, SetComparisonResult.Superset};

            // First pass: for each of this placement's lines, the first line of lines that it
            // crosses or shares a segment with is kept, and the search moves on. A line of lines
            // is therefore kept once per own line it hits, and may appear more than once.
            var overlappingLines = new List<Line>();
            foreach (var line in _lines)
            {
                foreach (var otherLine in lines)
                {
                    var result = line.Intersect(otherLine);
                    if (setComparisonResults.Contains(result))
                    {
                        overlappingLines.Add(otherLine);
                        break;
                    }
                }
            }

            var overlapPointsByEdge = new Dictionary<OverlapEdge, List<XYZ>>();

            foreach (var otherLine in overlappingLines)
            {
                // Second pass: each kept line is tested against each edge. A point is recorded
                // when the intersection array holds exactly one item; a kept line adds nothing for
                // an edge when the array is missing or holds several items.
                SetComparisonResult resultTop = otherLine.Intersect(_edgeTop, out IntersectionResultArray resultArray);
                if (setComparisonResults.Contains(resultTop))
                {
                    XYZ overlapPoint = null;

                    if (resultArray != null && resultArray.Size == 1)
                    {
                        overlapPoint = resultArray.get_Item(0).XYZPoint;
                    }
                    else if (resultTop == SetComparisonResult.Equal)
                    {
                        overlapPoint = otherLine.Evaluate(0.5, true);
                    }

                    if (overlapPoint != null)
                    {
                        // Only add once if there are multiple overlaps on the same edge
                        if (overlapPointsByEdge.ContainsKey(OverlapEdge.Top))
                        {
                            // Points accumulate in the edge's list, so one edge can hold several
                            // points, including repeats when the same line was kept twice.
                            overlapPointsByEdge[OverlapEdge.Top].Add(overlapPoint);
                        }
                        else
                        {
                            overlapPointsByEdge.Add(OverlapEdge.Top, new List<XYZ> { overlapPoint });
                        }
                    }
                }

                // The left, right and bottom checks repeat the top logic, each with its own result
                // array and dictionary key.
                SetComparisonResult resultLeft = otherLine.Intersect(_edgeLeft, out IntersectionResultArray resultArray1);
                if (setComparisonResults.Contains(resultLeft))
                {
                    XYZ overlapPoint = null;

                    if (resultArray1 != null && resultArray1.Size == 1)
                    {
                        overlapPoint = resultArray1.get_Item(0).XYZPoint;
                    }
                    else if (resultLeft == SetComparisonResult.Equal)
                    {
                        overlapPoint = otherLine.Evaluate(0.5, true);
                    }

                    if (overlapPoint != null)
                    {
                        // Only add once if there are multiple overlaps on the same edge
                        if (overlapPointsByEdge.ContainsKey(OverlapEdge.Left))
                        {
                            overlapPointsByEdge[OverlapEdge.Left].Add(overlapPoint);
                        }
                        else
                        {
                            overlapPointsByEdge.Add(OverlapEdge.Left, new List<XYZ> { overlapPoint });
                        }
                    }
                }

                SetComparisonResult resultRight = otherLine.Intersect(_edgeRight, out IntersectionResultArray resultArray2);
                if (setComparisonResults.Contains(resultRight))
                {
                    XYZ overlapPoint = null;

                    if (resultArray2 != null && resultArray2.Size == 1)
                    {
                        overlapPoint = resultArray2.get_Item(0).XYZPoint;
                    }
                    else if (resultRight == SetComparisonResult.Equal)
                    {
                        overlapPoint = otherLine.Evaluate(0.5, true);
                    }

                    if (overlapPoint != null)
                    {
                        // Only add once if there are multiple overlaps on the same edge
                        if (overlapPointsByEdge.ContainsKey(OverlapEdge.Right))
                        {
                            overlapPointsByEdge[OverlapEdge.Right].Add(overlapPoint);
                        }
                        else
                        {
                            overlapPointsByEdge.Add(OverlapEdge.Right, new List<XYZ> { overlapPoint });
                        }
                    }
                }

                SetComparisonResult resultBottom = otherLine.Intersect(_edgeBottom, out IntersectionResultArray resultArray3);
                if (setComparisonResults.Contains(resultBottom))
                {
                    XYZ overlapPoint = null;

                    if (resultArray3 != null && resultArray3.Size == 1)
                    {
                        overlapPoint = resultArray3.get_Item(0).XYZPoint;
                    }
                    else if (resultBottom == SetComparisonResult.Equal)
                    {
                        overlapPoint = otherLine.Evaluate(0.5, true);
                    }

                    if (overlapPoint != null)
                    {
                        // Only add once if there are multiple overlaps on the same edge
                        if (overlapPointsByEdge.ContainsKey(OverlapEdge.Bottom))
                        {
                            overlapPointsByEdge[OverlapEdge.Bottom].Add(overlapPoint);
                        }
                        else
                        {
                            overlapPointsByEdge.Add(OverlapEdge.Bottom, new List<XYZ> { overlapPoint });
                        }
                    }
                }
                // Once all four edges have at least one point, the loop stops, so later kept lines
                // add no further points to any list.
                if (overlapPointsByEdge.Count == 4) break;
            }

            return overlapPointsByEdge;
        }

        /// <summary>
        /// Finds all edges where 2 elements overlap and the point where the overlaps occur. There may be multiple
        /// overlaps for each edge (i.e. top).
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public Dictionary<OverlapEdge, List<XYZ>> GetOverlapEdges(BIMProElement_Revit element)
        {
            // The element's lines for this view are computed and cached on the element only when
            // missing; later calls reuse the cached list.
            if (element.SketchableViewLines.Count == 0 || !element.SketchableViewLines.ContainsKey(SketchableView)) element.SetViewLines(SketchableView);
            // Unlike the placement overload, no view check or containment test runs here, so only
            // line crossings are reported.
            return getOverlapEdges(element.SketchableViewLines[SketchableView]);
        }

        /// <summary>
        /// Determines if another tag (TagOne) overlaps this one.
        /// </summary>
        /// <param name="other">A Tag or Dimension.</param>
        /// <returns></returns>
        public bool Overlaps(AvoidOverlapsPlacement other)
        {
            if (this == null || other == null) return false;
            // Placements in different views are never treated as overlapping.
            if (SketchableView.View.Id != other.SketchableView.View.Id) return false;

            // Evaluation short-circuits: containment in either direction is tested only when no
            // lines cross.
            return overlaps(other._lines) || IsEncompassedBy(other) || other.IsEncompassedBy(this);
        }

        /// <summary>
        /// Determines if two elements overlap.
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private protected bool overlaps(IEnumerable<Line> lines)
        {
            bool overlap = false;
            foreach (var line in _lines)
            {
                foreach (var otherLine in lines)
                {
                    // Unlike getOverlapEdges, an Equal result counts here, and the first matching
                    // pair ends both loops.
                    var results = line.Intersect(otherLine);
                    if (results == SetComparisonResult.Equal
                        || results == SetComparisonResult.Overlap
                        || results == SetComparisonResult.Subset
                        || results == SetComparisonResult.Superset)
                    {
                        overlap = true;
                    }

                    if (overlap) break;
                }

                if (overlap) break;
            }

            return overlap;
        }

        /// <summary>
        /// Determines if two elements overlap.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public bool Overlaps(BIMProElement_Revit element)
        {
            // The same lazy caching as in GetOverlapEdges applies: the element's lines are built
            // only if absent for this view.
            if (element.SketchableViewLines.Count == 0 || !element.SketchableViewLines.ContainsKey(SketchableView)) element.SetViewLines(SketchableView);
            // No containment test is made against the element, so an element lying wholly inside
            // the outline without touching its lines returns false.
            return overlaps(element.SketchableViewLines[SketchableView]);
        }
    }
}
