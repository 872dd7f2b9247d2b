/*
 * Walks MEP elements through their connectors, collecting element ids depth-first in one shared
 * list that also serves as the visited set. TraverseConnected follows every connection, while
 * TraverseConnectedAlongRun follows only neighbours lying on the seed's location line. The
 * almost-connected search finds unjoined elements whose lines nearly touch and align, growing a
 * caller-supplied exclusion set as it goes. The overloads only fill in defaults: unbounded depth,
 * no fitting or joint switches, and a filter that accepts everything. Results are mapped back to
 * Elements and filtered once at the end.
 */
using Autodesk.Revit.DB;

using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal.Static;
using BradeLia.Maths.Vectors;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using System.Collections.Generic;
using System.Linq;
using System;

namespace BradeLia.Traversal.Revit
{
    internal static class Traversal
    {
        #region TraverseConnected
        internal static IEnumerable<Element> TraverseConnected(this Element mep)
        {
            return TraverseConnected(mep, int.MaxValue, false, true);
        }
        #endregion

        #region TraverseConnected
        internal static IEnumerable<Element> TraverseConnected(this Element mep, int allowedDepth, bool withoutFittings, bool withJoints)
        {
            // The seed is listed first, so it is never revisited and stays in the result unless
            // the final filter drops it.
            var connectedGalrinixIds = new List<int> { mep.Id.GetValue_Integer() };

            // populate descendsIds:
            connectedGalrinixIds = traverseConnected(mep, connectedGalrinixIds, allowedDepth, 0, withoutFittings, withJoints);
            // The recursive call mutates and returns the same list. When joints are requested,
            // angled elements are removed; otherwise only elements that MepFilter accepts for any
            // system shape remain.
            return connectedGalrinixIds.Select(pId => mep.Document.GetElement(ElementIdUtils.New(pId))).Where(fp => withJoints ? !MepFilter.IsAngled(fp) : MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(fp)).ToList();
        }

        #endregion

        #region TraverseConnectedAlongRun

        internal static IEnumerable<Element> TraverseConnectedAlongRun(this Element mep)
        {
            return TraverseConnectedAlongRun(mep, false);
        }

        internal static IEnumerable<Element> TraverseConnectedAlongRun(this Element mep, bool withoutFittings)
        {
            return TraverseConnectedAlongRun(mep, withoutFittings, false);
        }

        internal static IEnumerable<Element> TraverseConnectedAlongRun(this Element mep, bool withoutFittings, bool withJoints)
        {
            return TraverseConnectedAlongRun(mep, int.MaxValue, withoutFittings, withJoints, _ => true);
        }

        internal static IEnumerable<Element> TraverseConnectedAlongRun(this Element mep, bool withoutFittings, bool withJoints, Func<Element, bool> filter)
        {
            return TraverseConnectedAlongRun(mep, int.MaxValue, withoutFittings, withJoints, filter);
        }

        internal static IEnumerable<Element> TraverseConnectedAlongRun(this Element mep, int allowedDepth, bool withoutFittings, bool withJoints, Func<Element, bool> filter)
        {
            var connectedGalrinixIds = new List<int> { mep.Id.GetValue_Integer() };
            // The seed's line fixes the run for the whole walk; a null line makes every neighbour
            // count as on the run.
            var runLine = mep.GetLocationCurveLine();

            // populate descendsIds:
            connectedGalrinixIds = traverseConnectedAlongRun(mep, runLine, connectedGalrinixIds, allowedDepth, 0, withoutFittings, withJoints, filter);
            // When withJoints is set, no element is removed here.
            return connectedGalrinixIds.Select(pId => mep.Document.GetElement(ElementIdUtils.New(pId))).Where(fp => withJoints || MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(fp)).ToList();
        }

        #endregion

        #region TraverseAlmostConnectedAlongRun
        internal static IEnumerable<Element> TraverseAlmostConnectedAlognRun(Element mep, HashSet<ElementId> exclude)
        {
            return TraverseAlmostConnectedAlognRun(mep, exclude, _ => true);
        }

        internal static IEnumerable<Element> TraverseAlmostConnectedAlognRun(Element mep, HashSet<ElementId> exclude, Func<Element, bool> filter)
        {
            // Defaults are an offset tolerance of 0.25/12 (about 0.0208 in Revit's internal length
            // units) and an angle tolerance of π/180 radians, which is one degree.
            return TraverseAlmostConnectedAlognRun(mep, exclude, filter, 0.25 / 12, Math.PI / 180);
        }

        internal static IEnumerable<Element> TraverseAlmostConnectedAlognRun(Element mep, HashSet<ElementId> exclude, Func<Element, bool> filter, double offsetTolerance, double angleTolerance)
        {
            return TraverseAlmostConnectedAlognRun(mep, exclude, filter, int.MaxValue, offsetTolerance, angleTolerance);
        }

        internal static IEnumerable<Element> TraverseAlmostConnectedAlognRun(Element mep, HashSet<ElementId> exclude, Func<Element, bool> filter, int allowedDepth, double offsetTolerance, double angleTolerance)
        {
            return traverseAlmostConnectedAlognRun(mep, exclude, filter, allowedDepth, 0, offsetTolerance, angleTolerance);
        }

        #endregion

        #region HasConnections
        internal static bool HasConnections(this Element mep)
        {
            // Returns true at the first connected connector; no connector manager means no
            // connections.
            var cm = mep.GetConnectorManager();
            if (cm == null) return false;
            foreach (var connector in cm.Connectors)
            {
                if (((Connector)connector).IsConnected)
                    return true;
            }

            return false;
        }
        #endregion

        #region Privates

        /// <summary>
        /// Returns matches only, never the seed. The caller's exclude set is modified to keep every
        /// element examined, matched or not, so no element is inspected twice across levels.
        /// </summary>
        private static List<Element> traverseAlmostConnectedAlognRun(Element mep, HashSet<ElementId> exclude, Func<Element, bool> filter, int allowedDepth, int currentDepth, double offsetTolerance, double angleTolerance)
        {
            var almostConnectedElements = new List<Element>();
            if (currentDepth > allowedDepth)
                return almostConnectedElements;

            // get all elements intersecting the offset tolerance around the element
            // we will check the alignment later
            var boundingBoxXYZ = mep.GetBoundingBoxXYZ();
            // The box is widened by the tolerance plus TRAVERSE_E in all directions, so candidates
            // lying right at the tolerance distance are not lost to rounding.
            var offset = offsetTolerance + Constants.TRAVERSE_E;
            var offsetVector = new XYZ(offset, offset, offset);
            var outline = new Outline(boundingBoxXYZ.Min - offsetVector, boundingBoxXYZ.Max + offsetVector);
            var boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
            var collector = new FilteredElementCollector(mep.Document);
            // Adding the seed before collecting keeps it out of its own candidate list.
            exclude.Add(mep.Id);
            var almostConnectedCandidates = collector.Excluding(exclude).
                WherePasses(boundingBoxIntersectsFilter).
                ToList();

            var mepFilter = MepFilter.GetInstance(MepSystemShape.ANY);
            var levelElements = new List<Element>() { };
            // check all candidates for correct alignment
            foreach (var candidate in almostConnectedCandidates)
            {
                // Only candidates accepted by both MepFilter and the caller's filter are tested
                // geometrically.
                if (mepFilter.AllowElement(candidate) && filter(candidate))
                {
                    if (mep.isAlmostConnected(candidate, offsetTolerance, angleTolerance))
                    {
                        levelElements.Add(candidate);
                        almostConnectedElements.Add(candidate);
                    }
                }
                exclude.Add(candidate.Id);
            }

            // traverse the run's next level
            foreach (var levelElement in levelElements)
            {
                // A whole level is collected and excluded before descending, so siblings found at
                // this level are not picked up again by each other's searches.
                almostConnectedElements.AddRange(traverseAlmostConnectedAlognRun(levelElement, exclude, filter, allowedDepth, currentDepth + 1, offsetTolerance, angleTolerance));
            }

            return almostConnectedElements;
        }

        private static List<int> traverseConnectedAlongRun(Element mep, Autodesk.Revit.DB.Line runLine, List<int> connectedGalrinixIds, int allowedDepth, int currentDepth, bool withoutFittings, bool withJoints, Func<Element, bool> filter)
        {
            // Because && binds tighter than ||, the walk stops at the depth limit, at a non
            // work-system element when fittings are excluded and joints are not, or at any angled
            // element, the seed included.
            if (currentDepth > allowedDepth || !withJoints && withoutFittings && !MepFilter.IsMepWorkSystem(mep, false) || MepFilter.IsAngled(mep))
                return connectedGalrinixIds;
            var cm = mep.GetConnectorManager();
            if (cm == null) return connectedGalrinixIds;
            foreach (var connector in cm.Connectors)
            {
                foreach (Connector otherConnector in ((Connector)connector).AllRefs)
                {
                    // The id list is the visited set; Contains is a linear scan.
                    if (!connectedGalrinixIds.Contains(otherConnector.Owner.Id.GetValue_Integer()))
                    {
                        // Elements without a location line pass isOnRunLine, so the walk can cross
                        // them while staying on the run.
                        if (filter(otherConnector.Owner) && !MepFilter.IsPipeRefElement(otherConnector.Owner) && otherConnector.Owner.isOnRunLine(runLine))
                        {
                            connectedGalrinixIds.Add(otherConnector.Owner.Id.GetValue_Integer());
                            traverseConnectedAlongRun(otherConnector.Owner, runLine, connectedGalrinixIds, allowedDepth, currentDepth + 1, withoutFittings, withJoints, filter);
                        }
                    }
                }
            }
            return connectedGalrinixIds;
        }

        private static List<int> traverseConnected(Element mep, List<int> connectedGalrinixIds, int allowedDepth, int currentDepth, bool withoutFittings, bool withJoints)
        {
            // As an example of depth, allowedDepth 0 expands the seed only. Its neighbours are
            // added at depth 1, but their own calls return at once, so the result is the seed plus
            // its direct neighbours.
            if (currentDepth > allowedDepth || !withJoints && withoutFittings && !MepFilter.IsMepWorkSystem(mep, false))
                return connectedGalrinixIds;
            var cm = mep.GetConnectorManager();
            if (cm == null) return connectedGalrinixIds;
            foreach (var connector in cm.Connectors)
            {
                foreach (Connector otherConnector in ((Connector)connector).AllRefs)
                {
                    if (!connectedGalrinixIds.Contains(otherConnector.Owner.Id.GetValue_Integer()))
                    {
                        // The id is added before recursing, which stops cycles through connectors
                        // that reference each other.
                        connectedGalrinixIds.Add(otherConnector.Owner.Id.GetValue_Integer());
                        traverseConnected(otherConnector.Owner, connectedGalrinixIds, allowedDepth, currentDepth + 1, withoutFittings, withJoints);
                    }
                }
            }
            return connectedGalrinixIds;
        }

        #region extensions

        private static bool isAlmostConnected(this Element mep, Element otherMep, double offsetTolerance, double angleTolerance)
        {
            var mepLine = mep.GetMepLocationLine();
            var otherMepLine = otherMep.GetMepLocationLine();

            // When both lines are present, the answer comes only from the segment test with the
            // given tolerances.
            if (mepLine != null && otherMepLine != null)
            {
                return mepLine.ToLineSegment().IsAlmostConnected(otherMepLine.ToLineSegment(), offsetTolerance, angleTolerance);
            }

            // elements without a location line count as connected unless they are splitters
            if (mepLine == null && !MepFilter.IsNotSplitter(mep)) return false;
            if (otherMepLine == null && !MepFilter.IsNotSplitter(otherMep)) return false;
            return true;
        }

        private static bool isOnRunLine(this Element mep, Autodesk.Revit.DB.Line runLine)
        {
            return mep.isOnRunLine(runLine, Math.PI / 180);
        }

        private static bool isOnRunLine(this Element mep, Autodesk.Revit.DB.Line runLine, double tolerance)
        {
            var mepLine = mep.GetLocationCurveLine();

            // A missing line on either side counts as being on the run.
            if (mepLine == null || runLine == null) return true;
            return mepLine.ToLineSegment().IsOnRunLine(runLine.ToLineSegment(), tolerance);
        }

        #endregion extensions
        #endregion Privates
    }
}
