/*
 * Supplies an L-angle cross-section for trapeze tiers, overriding only the profile that the base
 * class uses. The profile lies in the YZ plane at GetTrapezeStart(center). It has a horizontal leg
 * along the top and a vertical leg down the −Y side, sized from the tier's channel width, depth
 * and thickness.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.Geometry.Tiers
{
    [Export(typeof(TrapezeHangerTier))]
    internal class LHangerTier : TrapezeHangerTier
    {
        #region Implementation

        public override TrapezeHangerTierTypes TierType => TrapezeHangerTierTypes.LAngle;

        internal LHangerTier()
            : base() {}

        protected override IList<Curve> GetTrapezeProfile(XYZ center)
        {
            var start = GetTrapezeStart(center);
            var width = Tier.TierSize.ChannelWidth;
            var depth = Tier.TierSize.ChannelDepth;
            var thickness = Tier.TierSize.ChannelThikness;

            var wHalf = width / 2;
            // dQuart is half the depth, so the section spans ±depth/2 in Z about the start point.
            var dQuart = depth / 2;

            var start1 = start + new XYZ(0, wHalf, dQuart);
            var end1 = start + new XYZ(0, -wHalf + thickness, dQuart);

            // start2 is the arc's midpoint, one thickness from the inner corner end3 along the
            // (0,−1,1) diagonal. The arc therefore rounds the outer corner with a radius equal to
            // the thickness, running from end1 down to middle.
            var start2 = start + new XYZ(0, -wHalf + thickness, dQuart - thickness) + new XYZ(0, -1, 1).Normalize().Multiply(thickness);
            var middle = start + new XYZ(0, -wHalf, dQuart - thickness);
            var end2 = start + new XYZ(0, -wHalf, -dQuart);

            var start3 = start + new XYZ(0, -wHalf + thickness, -dQuart);
            var end3 = start + new XYZ(0, -wHalf + thickness, dQuart - thickness);

            var start4 = start + new XYZ(0, wHalf, dQuart - thickness);
            var end4 = start1;

            return new List<Curve>
            {
                Line.CreateBound(start1, end1),
                Arc.Create(end1, middle, start2),
                Line.CreateBound(middle, end2),
                Line.CreateBound(end2, start3),
                Line.CreateBound(start3, end3),
                Line.CreateBound(end3, start4),
                Line.CreateBound(start4, end4)
            };
        }
        #endregion
    }
}
