/*
 * Generates the hardware drawn where rods or wires pass through a trapeze tier. The rod overload
 * gives each rod inside the tier an optional washer and nut on top, plus a washer and nut below
 * the tier material. The wire overload gives each wire a washer capped by a strut lock. Builders
 * come from the shared managers by the names stored on the tier, and CreateStrutLock revolves a
 * lock profile and adds a hex nut and a square locking plate.
 */
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Logging;
using BradeLia.Maths;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Hardware.HangerNuts;
using DirectShapeControl.Model.Hardware.HangerNuts.Management;
using DirectShapeControl.Model.Hardware.HangerWashers;
using DirectShapeControl.Model.Hardware.HangerWashers.Management;
using DirectShapeModel.Catalogs;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Utils;
using DirectShapeControl.Geometry.Hardware.HangerWashers;
using DirectShapeControl.Geometry.Hardware.HangerWashers.Management;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.CableHangerSystems.WireLockingDevices.Dimensions.StrutLocks;

namespace DirectShapeControl.Geometry.Hardware
{
    public static class HardwareUtils
    {
        public static IEnumerable<GeometryObject> CreateHardware(TrapezeModel tier, bool hasCenterRod,
                                                                       List<TrapezeRodModel> rods, List<XYZ> rodsCenters,
                                                                       XYZ tierCenter, Transform transform)
        {
            // Only L-angle tiers depend on this setting for their top washer and nut; other tier
            // types get them whenever the rod qualifies.
            bool createTopHardware = new GlobalHangerSettingStoringUtils(false).GetSettings().HardwareSettings.TrapezeTopNutAndWasher;

            var geometries = new List<GeometryObject>();

            XYZ roadCenterByTrapeze = new XYZ();

            // If either name lookup yields null, the loop throws at its first GetHeight call.
            IHangerWasherBuilder hangerWasher = HangerWasherBuilderManager.GetInstance().GetHangerWasherGeometryByName(tier.HangerWasher);
            IHangerNutBuilder hangerNut = HangerNutBuilderManager.GetInstance().GetHangerNutGeometryByName(tier.HangerNut);

            // With a centre rod, rodsCenters[1] is taken as its position, so the list needs at
            // least two points. That XY at tier height is the point isRodOutWidth compares
            // against.
            XYZ tierCenterByRod = hasCenterRod
                                                  ? new XYZ(rodsCenters[1].X, rodsCenters[1].Y, tierCenter.Z)
                                                  : tierCenter;

            double channelThikness = tier.Type == Model.Enums.TrapezeHangerTierTypes.LAngle
                                            ? tier.TierSize.ChannelThikness
                                            : DirectShapeControl.Static.Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS;

            // rods is read by the same index, so it needs at least as many entries as rodsCenters.
            rodsCenters.ForEach((rodsCenter, index) =>
            {
                double washerHeight = hangerWasher.GetHeight(rods[index].Diameter);

                double nutHeight = hangerNut.GetHeight(rods[index].Diameter);

                roadCenterByTrapeze = new XYZ(rodsCenter.X, 0, tierCenter.Z);

                // Rods farther than half the trapeze width from the tier centre get no hardware.
                // Example: tierCenter (0,0,10), width 4 and a rod at X 2.5 give a distance of 2.5,
                // which is over 2, so the rod is skipped.
                bool isCenterOutHorizontalSize = roadCenterByTrapeze.DistanceTo(tierCenter) > tier.TrapezeWidth / 2;
                // A rod is also skipped when its projected point matches tierCenterByRod and the
                // tier height lies outside the rod's run from rodsCenter.Z up to rodsCenter.Z plus
                // its length, with a 1E-6 tolerance at the top end.
                bool isRodOutWidth = (rodsCenter.Z > tierCenter.Z ||
                                     ScalarMath.IsGreaterThan(tierCenter.Z, rodsCenter.Z + rods[index].Length, 1E-6))
                                     && roadCenterByTrapeze.IsAlmostEqualTo(tierCenterByRod);

                if (!isCenterOutHorizontalSize && !isRodOutWidth)
                {
                    // The inverted lift also moves the lower pair, because shadowCenter is derived
                    // from this same point.
                    if (tier.IsInverted.HasValue && tier.IsInverted.Value)
                    {
                        roadCenterByTrapeze += XYZ.BasisZ.Multiply(tier.TierSize.ChannelDepth);
                    }

                    if ((tier.Type != TrapezeHangerTierTypes.LAngle) || createTopHardware)
                    {
                        geometries.Add(hangerWasher.CreateGeometry(transform, roadCenterByTrapeze, rods[index].Diameter));
                        geometries.Add(hangerNut.CreateGeometry(transform, roadCenterByTrapeze + XYZ.BasisZ.Multiply(washerHeight), rods[index].Diameter));
                    }

                    double shadowHeight = 0;
                    // This is the depth the lower hardware must clear: one channel depth for Strut
                    // and any unlisted type, two for DoubleStrut, and channelThikness for LAngle.
                    switch (tier.Type)
                    {
                        case TrapezeHangerTierTypes.Strut:
                        default:
                            shadowHeight = tier.TierSize.ChannelDepth;
                            break;
                        case TrapezeHangerTierTypes.DoubleStrut:
                            shadowHeight = tier.TierSize.ChannelDepth * 2;
                            break;
                        case TrapezeHangerTierTypes.LAngle:
                            shadowHeight = channelThikness;
                            break;
                    }

                    // The lower washer sits below the material by its own height, and its nut sits
                    // below that. Example: ChannelDepth 0.14, DoubleStrut, washer 0.01 and nut
                    // 0.05 put the washer at top minus 0.29 and the nut at top minus 0.34.
                    XYZ shadowCenter = roadCenterByTrapeze -
                                       XYZ.BasisZ.Multiply(shadowHeight) -
                                       XYZ.BasisZ.Multiply(washerHeight);

                    geometries.Add(hangerWasher.CreateGeometry(transform, shadowCenter, rods[index].Diameter));
                    geometries.Add(hangerNut.CreateGeometry(transform, shadowCenter - XYZ.BasisZ.Multiply(nutHeight), rods[index].Diameter));
                }
            });

            return geometries;
        }

        /// <summary>
        /// Uses the same bounds tests as the rod overload, but each qualifying wire gets only a
        /// washer on top with a strut lock sized from WireSize; nothing is placed under the tier.
        /// </summary>
        public static IEnumerable<GeometryObject> CreateHardware(TrapezeModel tier, bool hasCenterWire,
                                                                      List<DirectShapeModel.TrapezeWireModel> wires, List<XYZ> wiresCenters,
                                                                      XYZ tierCenter, Transform transform)
        {
            var geometries = new List<GeometryObject>();

            IHangerWasherBuilder hangerWasher = HangerWasherBuilderManager.GetInstance().GetHangerWasherGeometryByName(tier.HangerWasher);

            XYZ tierCenterByRod = hasCenterWire
                                      ? new XYZ(wiresCenters[1].X, wiresCenters[1].Y, tierCenter.Z)
                                      : tierCenter;

            wiresCenters.ForEach((rodsCenter, index) =>
            {
                // wires is paired with wiresCenters by position, so it must be at least as long.
                var wire = wires.ElementAt(index);
                double washerHeight = hangerWasher.GetHeight(wire.Diameter);

                XYZ roadCenterByTrapeze = new XYZ(rodsCenter.X, 0, tierCenter.Z);

                bool isCenterOutHorizontalSize = roadCenterByTrapeze.DistanceTo(tierCenter) > tier.TrapezeWidth / 2;
                bool isRodOutWidth = (rodsCenter.Z > tierCenter.Z
                                      || ScalarMath.IsGreaterThan(tierCenter.Z, rodsCenter.Z + wire.Length, 1E-6))
                                     && roadCenterByTrapeze.IsAlmostEqualTo(tierCenterByRod);

                if (!isCenterOutHorizontalSize && !isRodOutWidth)
                {
                    if (tier.IsInverted.HasValue && tier.IsInverted.Value)
                    {
                        roadCenterByTrapeze += XYZ.BasisZ.Multiply(tier.TierSize.ChannelDepth);
                    }
                    geometries.Add(hangerWasher.CreateGeometry(transform, roadCenterByTrapeze, wire.Diameter));
                    // The strut lock starts one washer height above the wire point and uses the
                    // default locking plate offset.
                    geometries.AddRange(CreateStrutLock(wire.WireSize, roadCenterByTrapeze + XYZ.BasisZ.Multiply(washerHeight), transform));
                }
            });

            return geometries;
        }

        /// <summary>
        /// Returns a hex nut, a revolved lock body and a square locking plate below center. A
        /// non-zero lockingPlateOffset sets the plate depth directly, plus WasherOffset.
        /// </summary>
        internal static IList<GeometryObject> CreateStrutLock(string wireName, XYZ center, Transform transform, double lockingPlateOffset = 0)
        {
            // WasherOffset is both the plate thickness and the extra drop added to a caller's
            // offset.
            double WasherOffset = 0.015;
            // The catalog lookup runs before the try block, so a failure here is not logged by
            // this method.
            StrutLockDimensions strutLockDimensions = CatalogRegister.Instance.GetDimensionByWireName<StrutLockDimensions>(wireName);

            double strutLockNutLength = strutLockDimensions.DeviceLength.Value;
            double strutLockNutRadius = strutLockDimensions.BodyHexSize.Value / 2;
            double strutLockNutThreadLength = strutLockDimensions.ThreadLength.Value;
            double strutLockNutThreadRadius = strutLockDimensions.ThreadSize.Value / 2;
            try
            {
                //generate solid from iron bolts and solid from hex nut

                //height params
                double strutBoltToCornerHeight = (strutLockNutLength - strutLockNutThreadLength) * 0.66;
                // Heights are fixed fractions of the lock length. Example: DeviceLength 0.2 and
                // ThreadLength 0.08 give strutBoltToCornerHeight 0.0792, this value 0.0515 and a
                // thread band of 0.012.
                double strutBoltUpperBodyToCornerHeight = strutBoltToCornerHeight * 0.65;
                double strutBoltUpperBodyRadius = strutLockNutThreadRadius * 1.174;
                double strutBoltUpperBodyThreadHeightLength = strutLockNutLength * 0.06;

                double hexNutRadius = strutLockNutThreadRadius * 1.2;
                //width params (are used as offset from center of all geometry)
                double strutBoltDownPlateWidth = 0.13541666666666666 - DirectShapeControl.Static.Constants.Geometry.Trapeze.TIER_MATERIAL_THICKNESS * 2;

                //get all points

                //get points for strutBoltUpperBody
                var pt1 = new XYZ(center.X + strutLockNutRadius, center.Y, center.Z);
                var pt2 = new XYZ(pt1.X, center.Y, center.Z + strutBoltUpperBodyToCornerHeight);
                var pt3 = new XYZ(center.X + strutBoltUpperBodyRadius, center.Y, center.Z + strutBoltToCornerHeight);
                var pt4 = new XYZ(center.X + strutLockNutThreadRadius, center.Y, pt3.Z);
                var pt5 = new XYZ(pt4.X, center.Y, pt3.Z + strutLockNutLength * 0.1 + strutBoltUpperBodyThreadHeightLength);
                var pt6 = new XYZ(center.X, center.Y, pt5.Z);
                // pt7 and pt8 lie one device length below the top. With the numbers above, the top
                // is at center plus 0.1112 and the bottom at center minus 0.0888.
                var pt7 = new XYZ(pt5.X, center.Y, pt6.Z - strutLockNutLength);
                var pt8 = new XYZ(center.X, center.Y, pt6.Z - strutLockNutLength);
                var pt9 = new XYZ(pt5.X, center.Y, center.Z);

                // The loop lies in the vertical plane through center, on the +X side of the axis.
                // It runs down the axis, out to the thread radius, up to center height, out to the
                // body radius, in through the shoulder, up the thread and back along the axis.
                // Each segment starts where the last one ended, keeping the loop contiguous.
                var bodyBoltProfile = new CurveLoop();
                bodyBoltProfile.Append(Line.CreateBound(center, pt8));
                bodyBoltProfile.Append(Line.CreateBound(pt8, pt7));
                bodyBoltProfile.Append(Line.CreateBound(pt7, pt9));
                bodyBoltProfile.Append(Line.CreateBound(pt9, pt1));
                bodyBoltProfile.Append(Line.CreateBound(pt1, pt2));
                bodyBoltProfile.Append(Line.CreateBound(pt2, pt3));
                bodyBoltProfile.Append(Line.CreateBound(pt3, pt4));
                bodyBoltProfile.Append(Line.CreateBound(pt4, pt5));
                bodyBoltProfile.Append(Line.CreateBound(pt5, pt6));
                bodyBoltProfile.Append(Line.CreateBound(pt6, center));

                // The profile and the frame get the same transform, so the revolution about the
                // frame's Z axis happens in the final placement.
                bodyBoltProfile.Transform(transform);

                var hexNutCenter = new XYZ(center.X, center.Y, center.Z + strutBoltToCornerHeight + strutLockNutLength * 0.1 / 2);
                var lockingPlateCenter = new XYZ(center.X, center.Y, center.Z - strutLockNutThreadLength);

                // The default of zero places the plate half the thread length below center, so
                // ThreadLength 0.08 gives 0.04. Any other value drops a further WasherOffset, so
                // 0.02 becomes 0.035.
                lockingPlateOffset = lockingPlateOffset == 0 ? (center.Z - lockingPlateCenter.Z) / 2 : lockingPlateOffset + WasherOffset;

                var lockingPlatePosition = new XYZ(center.X, center.Y, center.Z - lockingPlateOffset);

                var frame = new Frame(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

                frame.Transform(transform);

                return new List<GeometryObject>
                {
                    GeometryUtils.CreateHexNut(transform, hexNutCenter, hexNutRadius, strutBoltUpperBodyThreadHeightLength),
                    GeometryCreationUtilities.CreateRevolvedGeometry(frame, new List<CurveLoop> { bodyBoltProfile }, 0, 2 * Math.PI),
                    GeometryUtils.CreateSquareWasher(transform, lockingPlatePosition, strutBoltDownPlateWidth, WasherOffset)
                };
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows with the original stack.
                Log.Instance.Error(ex.Message);
                throw;
            }
        }
    }
}
