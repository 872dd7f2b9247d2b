/*
 * Groups the MEP elements that share one support. A RuleGroup holds tier subgroups. Each
 * RuleTierGroup keeps the elements on one tier and the bottom and top offsets and radius shifts it
 * was last given. RuleGroup derives geometry from the elements of all tiers together: a center
 * from location-line midpoints, a direction from the first element, and the midpoint and radius
 * sum between the outermost edges. The edge values come from ExtremeEdgesHelper applied to one
 * MepProfile per element. GetTier converts a tier's stored offsets into a new TrapezeModel and
 * copies most settings from a matching earlier tier.
 */
using DirectShapeControl.Geometry.Utils;
using static DirectShapeControl.Static.Constants.UI;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Model;
using DirectShapeControl.Utils.Rules;
using Galrinix.Revit;
using BradeLia.Maths;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;

namespace DirectShapeControl.Model.Rules
{
    public class RuleGroup
    {
        /// <summary>
        /// List order matters: AllGalrinix, Center and Direction all take their first element from
        /// the first subgroup.
        /// </summary>
        private List<RuleTierGroup> subGroups;

        public IEnumerable<RuleTierGroup> SubGroups => subGroups;

        public IEnumerable<Element> AllGalrinix => SubGroups.SelectMany(sg => sg.Galrinix);

        public double Length { get; set; }

        public XYZ Center
        {
            get
            {
                // Materialized once, so the SelectMany chain is not walked separately for the
                // empty check and for the lines.
                List<Element> allGalrinix = AllGalrinix.ToList();
                if (!allGalrinix.Any())
                    return null;

                List<Line> lines = allGalrinix.Select(mep => mep.GetMepLocationLine()).ToList();
                // The first element's line direction is the reference that GetCenter uses to
                // combine the line midpoints.
                XYZ direction = lines.First().Direction;
                return lines.Select(line => line.GetCenter()).GetCenter(direction);
            }
        }

        public XYZ Direction
        {
            get
            {
                if (!AllGalrinix.Any())
                    return null;

                // Unlike Center, this reads the location curve line and normalizes its direction.
                return AllGalrinix.First().GetLocationCurveLine().Direction.Normalize();
            }
        }

        public RuleGroup(IEnumerable<RuleTierGroup> subGroups, double length)
        {
            this.subGroups = subGroups.ToList();
            Length = length;
        }

        public void AddMep(RuleTierGroup subGroup, Element mep, double botOffset, double botRadiusShift, double topOffset, double topRadiusShift)
        {
            // RuleTierGroup does not override Equals, so Contains compares references. The same
            // subgroup instance is added at most once, but the element list is not checked for
            // duplicates.
            if (!subGroups.Contains(subGroup))
                subGroups.Add(subGroup);

            subGroup.AddMep(mep, botOffset, botRadiusShift, topOffset, topRadiusShift);
        }

        /// <summary>
        /// Falls back to Center when the extreme edges cannot be found, which is null if the
        /// support holds no GalriNix.
        /// </summary>
        public XYZ ComputeMidpointBetweenExtremeEdges(bool includeInsulation)
        {
            if (!TryGetExtremeEdgesScalars(includeInsulation, out ExtremeEdgesData extremeEdgesData))
                return Center;

            // Halfway between the two edge scalars along the reference direction. With
            // MinEdgeScalar -2 and MaxEdgeScalar 6, center is 2, so the point is PlaneOrigin plus
            // twice Direction.
            double center = 0.5 * (extremeEdgesData.MinEdgeScalar + extremeEdgesData.MaxEdgeScalar);
            return extremeEdgesData.PlaneOrigin + extremeEdgesData.Direction.Multiply(center);
        }

        public double ComputeSumOfRadiusBetweenExtremeEdges(bool includeInsulation)
        {
            if (!TryGetExtremeEdgesScalars(includeInsulation, out ExtremeEdgesData extremeEdgesData))
                return 0;

            // Returns 0 when there are no elements or no edges could be found.
            return extremeEdgesData.RadiusAtMinEdge + extremeEdgesData.RadiusAtMaxEdge;
        }

        private bool TryGetExtremeEdgesScalars(bool includeInsulation, out ExtremeEdgesData extremeEdgesData)
        {
            List<Element> galrinix = AllGalrinix.ToList();
            // With no elements there is no reference direction, so the method reports failure and
            // ExtremeEdgesData is null.
            if (galrinix == null || galrinix.Count == 0)
            {
                extremeEdgesData = null;
                return false;
            }

            // includeInsulation is forwarded into each profile, so the edge positions and radii
            // include insulation or not depending on the caller.
            List<MepProfile> mepProfiles = galrinix.Select(m => new MepProfile(m, includeInsulation)).ToList();
            // The edge scalars are measured against the first element's location-line direction,
            // the same reference Center uses.
            XYZ refDirection = galrinix.Select(m => m.GetMepLocationLine()).ToList().First().Direction;
            return ExtremeEdgesHelper.TryGetExtremeEdgesScalars(mepProfiles, refDirection, out extremeEdgesData);
        }
    }

    /// <summary>
    /// The GalriNix carried by one tier, with the offsets and radius shifts from the last MEP added.
    /// </summary>
    public class RuleTierGroup
    {
        private List<Element> galrinix;

        public IEnumerable<Element> Galrinix => galrinix;

        /// <summary>
        /// These four values are overwritten on each AddMep, so they always belong to the most
        /// recently added element.
        /// </summary>
        public double BotOffset { get; private set; }

        public double TopOffset { get; private set; }

        public double BotRadiusShift { get; private set; }

        public double TopRadiusShift { get; private set; }

        public RuleTierGroup(IEnumerable<Element> galrinix, double botOffset, double botRadiusShift, double topOffset, double topRadiusShift)
        {
            this.galrinix = galrinix.ToList();
            BotOffset = botOffset;
            BotRadiusShift = botRadiusShift;
            TopOffset = topOffset;
            TopRadiusShift = topRadiusShift;
        }

        public void AddMep(Element mep, double botOffset, double botRadiusShift, double topOffset, double topRadiusShift)
        {
            galrinix.Add(mep);
            BotOffset = botOffset;
            BotRadiusShift = botRadiusShift;
            TopOffset = topOffset;
            TopRadiusShift = topRadiusShift;
        }

        /// <summary>
        /// Derives a new tier from the stored offsets. startHangerOffset is first subtracted and
        /// then added back, so the top-of-steel value equals the MEP-derived position alone.
        /// tierOffsetToUse stays relative to the start hanger.
        /// </summary>
        public TrapezeModel GetTier(int tierNumber, double startHangerOffset, double prevTierOffset, List<TrapezeModel> oldTiers)
        {
            // tierNumber is zero-based, but the displayed name counts from one: tierNumber 0
            // produces the name for tier 1.
            string tierName = string.Format(Properties.TIER_NUMBER, tierNumber + 1);
            // If no old tier has this name, the first old tier is used. oldTiers must therefore
            // contain at least one tier, or First throws.
            TrapezeModel sampleTier = oldTiers.FirstOrDefault(t => t.TierName.Equals(tierName)) ?? oldTiers.First();
            double tierOffsetToUse = -startHangerOffset;
            double topOfSteelElevationForTier;

            if (sampleTier.IsDoubleSided)
            {
                double topOfBottomMep = TopOffset - TopRadiusShift;
                double botOfTopMep = BotOffset + BotRadiusShift;

                // Measures the gap between the top of the lower MEP and the bottom of the upper
                // one. For example, TopOffset 10 and TopRadiusShift 2 give 8, and BotOffset 3 and
                // BotRadiusShift 1 give 4, so the gap is 4. With a channel height of 6, the gap is
                // too small and the offset becomes 3 − 1 = 2. With a height of 3, it becomes (8 +
                // 4) / 2 + 1.5 = 7.5.
                if ((topOfBottomMep - botOfTopMep).IsLessThan(sampleTier.GetTotalChannelHeight()))
                {
                    tierOffsetToUse += BotOffset - BotRadiusShift;
                }
                else
                {
                    tierOffsetToUse += (topOfBottomMep + botOfTopMep) / 2 + sampleTier.GetTotalChannelHeight() / 2;
                }
            }
            else
            {
                // An inverted tier sits on the top edge, which is top offset plus radius shift.
                // Otherwise the tier sits on the bottom edge, which is bottom offset minus radius
                // shift. A null IsInverted counts as not inverted.
                tierOffsetToUse += sampleTier.IsInverted.GetValueOrDefault() ? TopOffset + TopRadiusShift : BotOffset - BotRadiusShift;
            }

            topOfSteelElevationForTier = startHangerOffset + tierOffsetToUse;

            string levelName = HangerAlignUtils.GetLevelByGalrinix(Galrinix);
            // When all elements resolve to one named level, the elevation is made relative to that
            // level's project elevation. An empty result or a multi-level result leaves the
            // elevation absolute.
            if (!string.IsNullOrEmpty(levelName) && levelName != Static.Constants.MULTILEVEL)
            {
                var levelElevation = Galrinix.FirstOrDefault().GetMepLevel();
                topOfSteelElevationForTier -= levelElevation.ProjectElevation;
            }

            List<string> mepIds = galrinix.Select(m => m.UniqueId).ToList();
            // The tier offset is stored relative to the previous tier through prevTierOffset. The
            // bottom of steel is top of steel minus the channel height. Tier size is cloned, while
            // width, rods, washer, nut and inversion come from the sample tier.
            TrapezeModel trapeze = new TrapezeModel(sampleTier.Type, tierOffsetToUse - prevTierOffset, topOfSteelElevationForTier, topOfSteelElevationForTier - sampleTier.GetTotalChannelHeight(), sampleTier.LeftOffset, sampleTier.RightOffset, sampleTier.TrapezeWidth, tierName, sampleTier.RodCover, sampleTier.RodStart, sampleTier.HangerWasher, sampleTier.HangerNut, sampleTier.TierSize.Clone(), sampleTier.IsInverted, new TierCombineInfo(), new TierSplitInfo(), mepIds);
            return trapeze;
        }
    }
}
