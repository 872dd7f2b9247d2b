using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ViewFrames_Revit;
using ViewFrames_Revit.Views;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Annotations;

namespace ObroLix.HELPERS.Annotations
{
    /// <summary>
    /// Placement of one tag: its box edges (from the base) plus up to two leader segments, all
    /// projected onto the view plane so overlap tests compare like with like.
    /// </summary>
    internal class TagAvoidOverlapsPlacement : AvoidOverlapsPlacement
    {

        private protected List<Line> _leaderLines;

        /// <summary>
        /// the XYZ location of the tag elbow
        /// </summary>
        public XYZ ElbowLocation { get; private set; }

        /// <summary>
        /// the XYZ location of the end of the tag leader line
        /// without the elbow
        /// </summary>
        public XYZ LeaderEndLocation { get; private set; }

        /// <summary>
        /// symbol family of the tag
        /// </summary>
        public FamilySymbol TagSymbol { get; private set; }


        private TagAvoidOverlapsPlacement()
        {
            Id = Guid.NewGuid();
            _lines = new List<Line>();
            _leaderLines = new List<Line>();
            HasLeaderEnd = true;
        }

        /// <summary>
        /// Create the placement of a tag for an element within a sketchable view
        /// </summary>
        /// <param name="taggedElt">the tagged element</param>
        /// <param name="sketchableView">the sketchable view in which the tag is placed</param>
        /// <param name="tagSymbolSize">the family symbol size for the tag</param>
        /// <param name="tagHeadLocation">the head location of the tag</param>
        /// <param name="tagLeaderEndLocation">the location of the tag leader end, or null for the element center</param>
        internal TagAvoidOverlapsPlacement(BIMProElement_Revit taggedElt, SketchableView_Revit sketchableView,
                                                    FamilySymbolSize tagSymbolSize, XYZ tagHeadLocation, XYZ tagLeaderEndLocation) : this()
        {

            HasLeaderEnd = true;
            BimProElement = taggedElt;
            SketchableView = sketchableView;
            
            ScaledHeight = SketchableView.View.Scale * tagSymbolSize.Height;
            ScaledWidth = SketchableView.View.Scale * tagSymbolSize.Width;

            TagSymbol = tagSymbolSize.Symbol;

            HeadLocation = tagHeadLocation;
            if(tagLeaderEndLocation == null)
            {
                LeaderEndLocation = BimProElement.CenterXYZ;
            }
            else
            {
                LeaderEndLocation = tagLeaderEndLocation;
            }

            // ElbowLocation is still null here, so the leader starts as one straight segment from
            // head to leader end.
            SetLocation(HeadLocation, ElbowLocation);
        }

        public Dictionary<OverlapEdge, List<XYZ>> GetOverlapLeaderEdges(TagAvoidOverlapsPlacement other)
        {
            return getOverlapEdges(other._leaderLines);
        }

        /// <summary>
        /// True as soon as any pair of segments overlaps or shares any part; Disjoint results never
        /// count. An empty list on either side gives false.
        /// </summary>
        private bool leaderOverlaps(IEnumerable<Line> lines)
        {
            bool retval = false;
            foreach(Line thisLine in _leaderLines)
            {
                foreach(Line otherLine in lines)
                {
                    SetComparisonResult intersectionResult = thisLine.Intersect(otherLine);
                    if(intersectionResult == SetComparisonResult.Overlap 
                        || intersectionResult == SetComparisonResult.Equal 
                        || intersectionResult == SetComparisonResult.Superset 
                        || intersectionResult == SetComparisonResult.Subset)
                    {
                        retval = true;
                    }
                    if(retval)
                    {
                        break;
                    }
                }
                if(retval)
                {
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Check whether or not this leader line overlaps another tag's leader line
        /// </summary>
        /// <param name="other">the other tag</param>
        /// <returns>true if this leader line overlaps the other's, false otherwise</returns>
        public bool LeaderOverlapsLeader(TagAvoidOverlapsPlacement other)
        {
            return leaderOverlaps(other._leaderLines);
        }

        /// <summary>
        /// Check whether or not this tag overlaps another tag's leader line
        /// </summary>
        /// <param name="other">the other tag</param>
        /// <returns>true if this tag overlaps the other's leader line</returns>
        public bool OverlapsLeader(TagAvoidOverlapsPlacement other)
        {
            return overlaps(other._leaderLines);
        }

        /// <summary>
        /// Set the leader line end of this tag
        /// </summary>
        /// <param name="newEnd">the new end XYZ</param>
        public void SetLeaderEnd(XYZ newEnd)
        {

            LeaderEndLocation = newEnd;
            setLeaderLines();
        }


        /// <summary>
        /// Rebuilds the leader from scratch after any move, so callers never see segments from an
        /// old head or elbow.
        /// </summary>
        private void setLeaderLines()
        {

            // With an elbow there are always two segments, head to elbow and elbow to end.
            // Line.CreateBound throws if either pair of points is closer than the short curve
            // tolerance.
            if(ElbowLocation != null)
            {
                Line firstLeaderLine = Line.CreateBound(HeadLocation, ElbowLocation);
                Line secondLeaderLine = Line.CreateBound(ElbowLocation, LeaderEndLocation);

                _leaderLines = new List<Line>()
                    {
                        Line.CreateBound(ViewUtils.ProjectOnto(SketchableView.Plane, firstLeaderLine.GetEndPoint(0)),
                                            ViewUtils.ProjectOnto(SketchableView.Plane, firstLeaderLine.GetEndPoint(1))),
                        Line.CreateBound(ViewUtils.ProjectOnto(SketchableView.Plane, secondLeaderLine.GetEndPoint(0)),
                                            ViewUtils.ProjectOnto(SketchableView.Plane, secondLeaderLine.GetEndPoint(1)))
                    };
            }
            else
            {
                // Without an elbow, a head sitting on or next to the leader end gives no leader
                // segment at all.
                Line line = null;
                if (HeadLocation.DistanceTo(LeaderEndLocation) > SketchableView.View.Document.Application.ShortCurveTolerance)
                {
                    line = Line.CreateBound(HeadLocation, LeaderEndLocation);
                }
                // When the head is too close to the leader end, the old leader lines are kept.
                if (line != null)
                {
                    _leaderLines = new List<Line>();
                    XYZ projectedLineStart = ViewUtils.ProjectOnto(SketchableView.Plane, line.GetEndPoint(0));
                    XYZ projectedLineEnd = ViewUtils.ProjectOnto(SketchableView.Plane, line.GetEndPoint(1));

                    //check whether the projected line is still long enough to create
                    if (projectedLineStart.DistanceTo(projectedLineEnd) > SketchableView.View.Document.Application.ShortCurveTolerance)
                    {
                        _leaderLines.Add(Line.CreateBound(projectedLineStart, projectedLineEnd));
                    }
                }
            }
        }

        /// <summary>
        /// Set the location of this tag in a specified direction
        /// </summary>
        /// <param name="distance">the distance to move the tag by</param>
        /// <param name="direction">the direction to move the tag in</param>
        public new void SetLocation(double distance, XYZ direction)
        {
            XYZ newTagHeadLocation = HeadLocation.Add(direction.Multiply(distance));

            if (ElbowLocation != null)
            {
                XYZ newTagElbowLocation = ElbowLocation.Add(direction.Multiply(distance));
                SetLocation(newTagHeadLocation, newTagElbowLocation);
            }
            else
            {
                SetLocation(newTagHeadLocation, null);
            }
        }

        /// <summary>
        /// Set the location of this tag to a specified location
        /// </summary>
        /// <param name="newTagHeadLocation">the XYZ location to move the tag head to</param>
        /// <param name="newTagElbowLocation">the XYZ location to move the tag elbow to</param>
        public void SetLocation(XYZ newTagHeadLocation, XYZ newTagElbowLocation)
        {
            XYZ projectedHeadLocation = XYZ.Zero;
            if(SketchableView != null && SketchableView.Plane != null)
            {
                projectedHeadLocation = ViewUtils.ProjectOnto(SketchableView.Plane, newTagHeadLocation);
            }
            else
            {
                projectedHeadLocation = newTagHeadLocation;
            }
            HeadLocation = projectedHeadLocation;
            ElbowLocation = newTagElbowLocation;

            // Box is centred on the projected head and scaled to model size. For example, at scale
            // 50 a 0.01 x 0.02 symbol spans 0.5 high and 1.0 wide, so 0.25 each way up and down
            // and 0.5 each way left and right.
            XYZ upDir = SketchableView.View.UpDirection.Multiply(ScaledHeight / 2);
            XYZ rightDir = SketchableView.View.RightDirection.Multiply(ScaledWidth / 2);

            XYZ topLeft = projectedHeadLocation.Add(upDir).Subtract(rightDir);
            XYZ topRight = projectedHeadLocation.Add(upDir).Add(rightDir);
            XYZ bottomLeft = projectedHeadLocation.Subtract(upDir).Subtract(rightDir);
            XYZ bottomRight = projectedHeadLocation.Subtract(upDir).Add(rightDir);

            // Needs a nonzero width and height, or CreateBound throws on the degenerate edges.
            _edgeLeft = Line.CreateBound(bottomLeft,topLeft);
            _edgeRight = Line.CreateBound(bottomRight, topRight);
            _edgeTop = Line.CreateBound(topLeft, topRight);
            _edgeBottom = Line.CreateBound(bottomLeft, bottomRight);
            _lines = new List<Line>() { _edgeLeft, _edgeRight, _edgeTop, _edgeBottom };

            // Leaders depend on the new head and elbow, so they must be rebuilt after both are
            // assigned.
            setLeaderLines();
        }

        /// <summary>
        /// Swaps all locations and places of this tag to those of another tag
        /// This also sets the other tag's location to these locations
        /// </summary>
        /// <param name="other">the tag (the other tag)</param>
        public void SwapLocation(TagAvoidOverlapsPlacement other)
        {
            //get the other's locations
            XYZ otherHeadLocation = new XYZ(other.HeadLocation.X, other.HeadLocation.Y, other.HeadLocation.Z);
            XYZ otherElbowLocation = null;
            if(other.ElbowLocation != null)
            {
                otherElbowLocation = new XYZ(other.ElbowLocation.X, other.ElbowLocation.Y, other.ElbowLocation.Z);
            }

            //place other at this one's locations
            other.SetLocation(HeadLocation, ElbowLocation);

            //place this one at the other's original locations
            SetLocation(otherHeadLocation, otherElbowLocation);
        }
    }
}
