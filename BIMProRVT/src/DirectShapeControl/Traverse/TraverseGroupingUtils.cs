/*
 * Groups MEP elements into parallel runs under a rule's offset and width limits, and searches
 * connector chains for a connected MEP element that carries hangers. GroupByRules seeds a group
 * from each element whose line scope holds the origin. It then sweeps all elements repeatedly,
 * adding those in range that pass tryAddPipeByRule until a sweep adds nothing. A single used-id
 * list shared by all seeds makes each element join at most one group. Each group holds tiers that
 * record bottom and top centre Z plus half-height shifts, and its Length is the widest plan offset
 * seen. GetFirstMepWithHangerRun walks End connectors depth-first and returns the first MEP
 * element with aligned direct shapes.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Utils;
using HangerWorksPro.RunSplitting;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Traverse
{
    internal static class TraverseGroupingUtils
    {
        internal static IEnumerable<RuleGroup> GroupByRules(this IEnumerable<Element> galrinix, IParallelRunGroupingRule rule, bool includeInsulation, XYZ hangerOrigin = null)
        {
            List<int> used = new List<int>();
            List<RuleGroup> mepGroups = new List<RuleGroup>();

            // Without a hanger origin, each element's own line centre serves as the origin, and
            // whole lines may also be caught in the range test.
            bool isGroupingByMep = hangerOrigin == null;

            foreach (Element mep in galrinix)
            {
                var group = tryCreateGroup(mep, galrinix, rule, isGroupingByMep ? mep.GetLocationCurveLine()?.GetCenter() : hangerOrigin, includeInsulation, used, isGroupingByMep);

                if (group != null)
                {
                    mepGroups.Add(group);
                }
            }
            return mepGroups;
        }

        /// <summary>
        /// The start element is passed both as the current element and as the one to avoid, so the
        /// walk never returns it.
        /// </summary>
        internal static Element GetFirstMepWithHangerRun(this Element mep)
        {
            return getFirstMep(mep, mep, new List<int>());
        }

        private static Element getFirstMep(Element mep, Element startElement, List<int> prevElements)
        {
            var mepConnectors = mep.GetConnectorManager();
            if (mepConnectors == null)
            {
                return null;
            }

            foreach (Connector connector in mepConnectors.Connectors)
            {
                // Only connected connectors are followed, and the first branch that reaches a
                // hangered element wins.
                if (connector.IsConnected && tryGetNextConnectedElement(connector, startElement, prevElements, out var nextElement))
                {
                    return nextElement;
                }
            }
            return null;
        }

        private static bool tryGetNextConnectedElement(Connector connector, Element startElement, List<int> prevElements, out Element nextElement)
        {
            nextElement = null;
            foreach (Connector connectedTo in connector.AllRefs)
            {
                // Only End connectors lead onward; other connector types are ignored.
                if (connectedTo.ConnectorType == ConnectorType.End)
                {
                    var owner = connectedTo.Owner;
                    if(prevElements.Contains(owner.Id.GetValue_Integer()))
                    {
                        continue;
                    }
                    if (startElement?.Id.GetValue_Integer() != owner.Id.GetValue_Integer())
                    {
                        // Records the element being left rather than the neighbour, so a neighbour
                        // is skipped only after it has itself been walked from.
                        prevElements.Add(connector.Owner.Id.GetValue_Integer());
                        nextElement = getNextConnectedElement(owner, startElement, prevElements);

                        // A descent is reported only when it reaches an element with hangers;
                        // otherwise other neighbours and connectors are still tried.
                        if (nextElement != null)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private static Element getNextConnectedElement(Element element, Element startElement, List<int> prevElements)
        {
            // An element ends the search when it passes the any-shape MEP filter and has at least
            // one aligned direct shape; otherwise the walk continues from it.
            if (MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(element) && element.GetAlignedProperties(new HangerDocumentInfo(element.Document)).AlignedDirectShapesUniqueId.Any())
            {
                return element;
            }

            return getFirstMep(element, startElement, prevElements);
        }

        private static RuleGroup tryCreateGroup(
            Element mep, 
            IEnumerable<Element> parts, 
            IParallelRunGroupingRule rule, 
            XYZ hangerOrigin,
            bool includeInsulation, 
            List<int> used, 
            bool isGroupingByMep)
        {
            RuleGroup mepGroup = null;

            var mepLocationLine = mep.GetLocationCurveLine();
            // A seed must be unused, must not be a pipe reference element, and must have the
            // origin within its line scope.
            bool isValidMepByOrigin = !used.Contains(mep.Id.GetValue_Integer()) &&
                                      !MepFilter.IsPipeRefElement(mep) &&
                                      GeometryUtils.IsPointInsideLineScope(hangerOrigin, mepLocationLine);

            if (!isValidMepByOrigin)
            {
                return null;
            }

            var bot = mepLocationLine.GetCenter().Z;
            var topOrBotShift = mep.GetOuterMepSize(includeInsulation, true).Height / 2;

            // Seeds one tier whose bottom and top are both the seed's centre Z with half its outer
            // height, including insulation when requested, and a group Length of 0.
            mepGroup = new RuleGroup(new List<RuleTierGroup>() { new RuleTierGroup(new List<Element>() { mep }, bot, topOrBotShift, bot, topOrBotShift) }, 0);
            used.Add(mep.Id.GetValue_Integer());

            bool hasNewPipesToAdd = true;
            // Sweeps repeat because adding a member changes the group, so an element rejected
            // earlier can pass later. The loop ends because each added element enters used and
            // cannot be added again.
            while (hasNewPipesToAdd)
            {
                hasNewPipesToAdd = false;

                foreach (Element part in parts)
                {
                    var partMepLine = part.GetMepLocationLine();

                    if (isElementInRangeToCatch(part, partMepLine, hangerOrigin, isGroupingByMep, used, mepLocationLine) &&
                            tryAddPipeByRule(mepGroup, part, rule, includeInsulation))
                    {
                        used.Add(part.Id.GetValue_Integer());
                        hasNewPipesToAdd = true;
                    }
                }
            }

            return mepGroup;
        }

        private static bool isElementInRangeToCatch(
            Element element,
            Line elementLine,
            XYZ hangerOrigin,
            bool isGroupingByMep,
            List<int> used,
            Line mepLine)
        {
            if (used.Contains(element.Id.GetValue_Integer()))
            {
                return false;
            }
            // The line test compares against the seed's line only, not against lines of members
            // added later.
            return GeometryUtils.IsPointInsideLineScope(hangerOrigin, elementLine) ||
                          isGroupingByMep && GeometryUtils.IsLineInsideLineScope(elementLine, mepLine);
        }

        private static bool tryAddPipeByRule(RuleGroup mepGroup, Element mepToCheck, IParallelRunGroupingRule rule, bool includeInsulation)
        {
            var maxVerticalOffset = rule.MaxVerticalOffset.Value;
            var maxHorizontalOffset = rule.MaxHorizontalOffset.Value;
            var maxOverallWidth = rule.MaxOverallWidth.Value;

            // Min and max offsets accumulate across all tiers, not per tier, and the max starts
            // from the current group Length, so the width can only grow.
            double mepMinOffset = double.MaxValue;
            double mepMaxOffset = mepGroup.Length;
            bool wasAdded = false;

            foreach (RuleTierGroup tierGroup in mepGroup.SubGroups)
            {
                // Despite its name, this flag turns false when any member's centre Z differs from
                // the candidate's by more than MaxVerticalOffset.
                bool isInHoritzontalRange = true;
                foreach (Element mep in tierGroup.Galrinix)
                {
                    var mepLine = mep.GetMepLocationLine();
                    var mepLineToCheck = mepToCheck.GetMepLocationLine();
                    var mepCenter = mepLine.GetCenter();
                    var mepCenterToCheck = mepLineToCheck.GetCenter();

                    if (Math.Abs(mepCenter.Z - mepCenterToCheck.Z) > maxVerticalOffset)
                    {
                        isInHoritzontalRange = false;
                    }

                    var mepCenterProj = GeometryUtils.ProjectOntoXYPlane(mepCenter);
                    var mepCenterProjToCheck = GeometryUtils.ProjectOntoXYPlane(mepCenterToCheck);

                    var mepLineProj = Line.CreateBound(
                        GeometryUtils.ProjectOntoXYPlane(mepLine.GetEndPoint(0)),
                        GeometryUtils.ProjectOntoXYPlane(mepLine.GetEndPoint(1)));
                    var mepLineProjToCheck = Line.CreateBound(
                        GeometryUtils.ProjectOntoXYPlane(mepLineToCheck.GetEndPoint(0)),
                        GeometryUtils.ProjectOntoXYPlane(mepLineToCheck.GetEndPoint(1)));

                    var mepPointProj = mepCenterProj.ProjectOnto(mepLineProjToCheck);
                    var mepPointProjToCheck = mepCenterProjToCheck.ProjectOnto(mepLineProj);

                    // The plan distance from a member's centre to the point that ProjectOnto gives
                    // on the candidate's flattened line; distanceToCheck plays no part in the
                    // decision.
                    double distance = mepPointProj.DistanceTo(mepCenterProj);
                    double distanceToCheck = mepPointProjToCheck.DistanceTo(mepCenterProjToCheck);

                    if (distance > mepMaxOffset)
                    {
                        mepMaxOffset = distance;
                    }

                    if (distance < mepMinOffset)
                    {
                        mepMinOffset = distance;
                    }
                }

                // The candidate joins the first tier that qualifies, but offsets keep accumulating
                // over later tiers for the Length update. Example: with MaxHorizontalOffset 1 and
                // MaxOverallWidth 2, member offsets of 0.5 and 1.5 pass, while a member at 2.5
                // pushes the max past the width and rejects the tier.
                if (!wasAdded && isInHoritzontalRange && mepMinOffset <= maxHorizontalOffset && mepMaxOffset <= maxOverallWidth)
                {
                    var bot = tierGroup.BotOffset;
                    var botShift = tierGroup.BotRadiusShift;
                    var top = tierGroup.TopOffset;
                    var topShift = tierGroup.TopRadiusShift;
                    var mepCenter = mepToCheck.GetMepLocationLine().GetCenter();
                    var topOrBotShift = mepToCheck.GetOuterMepSize(includeInsulation, true).Height / 2;

                    // Bounds are compared edge to edge but stored as centre and shift. Example:
                    // tier bottom 10 with shift 0.5 has its edge at 9.5. A candidate at 9.8 with
                    // half-height 0.5 reaches 9.3, so the bottom becomes 9.8 with shift 0.5.
                    if (mepCenter.Z - topOrBotShift < bot - botShift)
                    {
                        bot = mepCenter.Z;
                        botShift = topOrBotShift;
                    }
                    if (mepCenter.Z + topOrBotShift > top + topShift)
                    {
                        top = mepCenter.Z;
                        topShift = topOrBotShift;
                    }

                    mepGroup.AddMep(tierGroup, mepToCheck, bot, botShift, top, topShift);
                    wasAdded = true;
                }
            }

            if (wasAdded)
            {
                mepGroup.Length = mepMaxOffset;
                return true;
            }

            // A candidate inside the plan limits but outside every tier's vertical range starts a
            // new tier. Here an empty tier, built from the candidate's own centre and half height,
            // is handed to AddMep.
            if (mepMinOffset <= maxHorizontalOffset && mepMaxOffset <= maxOverallWidth)
            {
                var bot = mepToCheck.GetMepLocationLine().GetCenter().Z;
                var botShift = mepToCheck.GetOuterMepSize(includeInsulation, true).Height / 2;

                var tierGroup = new RuleTierGroup(new List<Element>(), bot, botShift, bot, botShift);
                mepGroup.AddMep(tierGroup, mepToCheck, tierGroup.BotOffset, tierGroup.BotRadiusShift, tierGroup.TopOffset, tierGroup.TopRadiusShift);
                mepGroup.Length = mepMaxOffset;

                return true;
            }
            return false;
        }
    }
}
