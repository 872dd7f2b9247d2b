/*
 * Builds a strong-back tier as two channel sections side by side, extruded along the trapeze.
 * Setting Tier picks the channel specification from the tier's depth, and setting HangerProperties
 * derives the gap between the channels from the thickest rod. Both must be set before
 * CreateTrapeze, which reads ChannelSpecification and ChannelsDistance. CreateTrapeze takes the
 * single channel outline from GetTrapezeProfile, places two rotated copies of it and extrudes each
 * one.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeModel.Hangers.Dimensions.Channels.StrongBackChannel;

namespace DirectShapeControl.Geometry.Tiers
{
    [Export(typeof(TrapezeHangerTier))]
    internal class StrongBackTier : TrapezeHangerTier
    {
        #region Properties implementation

        public override TrapezeHangerTierTypes TierType => TrapezeHangerTierTypes.StrongBack;

        public override TrapezeModel Tier
        {
            get
            {
                return base.Tier;
            }

            set
            {
                base.Tier = value;
                // Recomputed on every assignment, so the specification follows the current tier
                // depth.
                ChannelSpecification = StrongBackChannelAssemblySpecifications.GetChannalSpecification(Tier.TierSize.ChannelDepth);
            }
        }

        public override TrapezeHangerSettings HangerProperties
        {
            get
            {
                return base.HangerProperties;
            }

            set
            {
                base.HangerProperties = value;
                // The widest of all rods sets the distance, not only the left and right rods used
                // for the length.
                var maxDiameter = HangerProperties.Rods.Select(r => r.Diameter).Max();
                ChannelsDistance = StrongBackChannelAssemblySpecifications.GetChannalesDistance(maxDiameter)[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            }
        }

        public StrongBackChannelSpecification ChannelSpecification { get; protected set; }

        public double ChannelsDistance { get; protected set; }

        #endregion

        #region Implementation

        public override IEnumerable<GeometryObject> CreateTrapeze(XYZ center, Transform transform)
        {
            var width = ChannelSpecification.ChannelWidth[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var depth = Tier.TierSize.ChannelDepth;
            var rad1 = HangerProperties.LeftRod.Diameter / 2.0;
            var rad2 = HangerProperties.RightRod.Diameter / 2.0;
            // Extrusion length is the trapeze width plus both offsets, less each end rod's radius.
            // Example: width 2, offsets 0.25 each and rod diameters 0.5 each give 2 + 0.5 − 0.25 −
            // 0.25 = 2.0.
            var length = Tier.TrapezeWidth + Tier.LeftOffset + Tier.RightOffset - rad1 - rad2;

            var start = GetTrapezeStart(center);
            var profile = GetTrapezeProfile(center);

            var loop1 = CurveLoop.Create(profile);
            // The translation is applied first, then the −90° turn about X at half a channel width
            // below start. This centres the channel at +(width + ChannelsDistance)/2 in Y, with
            // its open side facing +Y.
            loop1.Transform(Transform.CreateRotationAtPoint(XYZ.BasisX, -System.Math.PI / 2.0, start - new XYZ(0, 0, width / 2.0))
                .Multiply(Transform.CreateTranslation(XYZ.BasisY.Multiply(-width/2.0) + XYZ.BasisZ.Multiply(ChannelsDistance / 2.0))));

            var loop2 = CurveLoop.Create(profile);
            // The +90° turn puts this channel at −(width + ChannelsDistance)/2 with its open side
            // toward −Y, so the two webs face each other across a clear gap of ChannelsDistance.
            // Example: width 0.1 and distance 0.05 give centres at ±0.075 and webs at ±0.025.
            loop2.Transform(Transform.CreateRotationAtPoint(XYZ.BasisX, System.Math.PI / 2.0, start - new XYZ(0, 0, width / 2.0))
                .Multiply(Transform.CreateTranslation(XYZ.BasisY.Multiply(width / 2.0) + XYZ.BasisZ.Multiply(ChannelsDistance / 2.0))));

            // Placement in model space happens after the local layout, and both extrusions run
            // along the transformed X axis.
            loop1.Transform(transform);
            loop2.Transform(transform);

            var list = new List<GeometryObject>();

            list.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { loop1 }, transform.OfVector(XYZ.BasisX), length));
            list.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { loop2 }, transform.OfVector(XYZ.BasisX), length));

            return list;
        }

        /// <summary>
        /// Returns one closed loop of eight lines forming a channel. The outer edges lie at
        /// ±depth/2 in Y and −width/2 in Z, and the inner edges sit one thickness in. The side at
        /// +width/2 is left open, and diagonal end lines join the outer and inner flange edges.
        /// </summary>
        protected override IList<Curve> GetTrapezeProfile(XYZ center)
        {
            var width = ChannelSpecification.ChannelWidth[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            var depth = Tier.TierSize.ChannelDepth;
            var thickness = ChannelSpecification.ChannelThikness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            var hHalf = depth / 2;
            var wHalf = width / 2;

            var start = GetTrapezeStart(center);

            var start1 = start + new XYZ(0, hHalf, wHalf);
            var end1 = start + new XYZ(0, hHalf, -wHalf);
            var start2 = start + new XYZ(0, -hHalf, -wHalf);
            var end2 = start + new XYZ(0, -hHalf, wHalf);
            var start3 = start + new XYZ(0, -hHalf + thickness, wHalf - thickness);
            var end3 = start + new XYZ(0, -hHalf + thickness, -wHalf + thickness);
            var start4 = start + new XYZ(0, hHalf - thickness, -wHalf + thickness);
            var end4 = start + new XYZ(0, hHalf - thickness, wHalf - thickness);

            return new List<Curve>
            {
                Line.CreateBound(start1, end1),
                Line.CreateBound(end1, start2),
                Line.CreateBound(start2, end2),
                Line.CreateBound(end2, start3),
                Line.CreateBound(start3, end3),
                Line.CreateBound(end3, start4),
                Line.CreateBound(start4, end4),
                Line.CreateBound(end4, start1)
            };
        }
        #endregion
    }
}
