/*
 * Builds Revit geometry for a cable-suspended unistrut trapeze hanger and keeps its settings in
 * step with the MEP elements it snaps to. RefreshSnappingProperties groups the elements into a
 * RuleGroup and stores it in _snappedMepGroup. It then rebuilds the tier list, wire tier ranges,
 * right-wire shift, trapeze widths and clamp settings from that group.
 * GetNewAlignedDirectShapeTransform reads the stored group to place and orient the hanger, and
 * RefreshAttachmentProperties sets each wire's length up to what it attaches to. Every member
 * reads the hanger model chosen in the Settings setter, so that setter must run before any of
 * them.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.Clamps.PipeClamps;
using DirectShapeControl.Geometry.Tiers.Builder;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Traverse;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Hangers.Clamps;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
namespace DirectShapeControl.Geometry.Hangers.CableUnistrutHangers.Builder
{
    /// <summary>
    /// Exported under the HangerBuilder contract so the composition container lists it among the
    /// other hanger builders.
    /// </summary>
    [Export(typeof(HangerBuilder))]
    public class CableUnistrutHangerBuilder : HangerBuilder
    {
        /// <summary>
        /// Shared by all instances and filled once by the static constructor; the Settings setter
        /// always takes the first entry.
        /// </summary>
        private static readonly IEnumerable<CableUnistrutHanger> _hangers;
        /// <summary>
        /// The model whose Properties every member reads and writes; it is assigned only in the
        /// Settings setter.
        /// </summary>
        private CableUnistrutHanger _hanger;
        /// <summary>
        /// Group found by the last snapping refresh. It is null until then and is reset to null
        /// when Settings are replaced, so alignment yields a null transform until the next snap.
        /// </summary>
        private RuleGroup _snappedMepGroup;

        public override HangerTypes HangerShape => HangerTypes.CABLE_UNISTRUT;

        public override HangerSettings Settings
        {
            get => Properties;
            set
            {
                // The cast uses as, so settings of any other type are stored as null Properties.
                CableUnistrutHangerSettings settings = value as CableUnistrutHangerSettings;
                _hanger = _hangers.FirstOrDefault();
                _hanger.Properties = settings;
                // Drops the group computed for the previous settings so alignment cannot reuse it.
                _snappedMepGroup = null;
            }
        }

        private CableUnistrutHangerSettings Properties => _hanger.Properties;

        /// <summary>
        /// Creates a new utility and reads the stored settings on every access;
        /// RefreshAttachmentProperties reads it once per wire.
        /// </summary>
        private GlobalHangerSettings GlobalHangerSettings => new GlobalHangerSettingStoringUtils(false).GetSettings();

        static CableUnistrutHangerBuilder()
        {
            _hangers = Composition.CompositionContainer
                .GetExportedValues<CableUnistrutHanger>().ToList();
        }

        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            // The extra offset from the wire settings becomes the reference point for wires and
            // clamps, and the base offset for trapezes.
            XYZ extraOffset = GeometryUtils.ShiftByWiresSettings(Properties.TrapezeWireModels, center, transform);
            XYZ geometryCenter = GetGeometryCenterByCenter(center);
            // An identity translation, so the wire centers stay in hanger-local coordinates; each
            // builder below applies the real transform itself.
            Transform translation = Transform.CreateTranslation(XYZ.Zero);
            List<XYZ> wireCenters = GetDirectShapeWires(translation, geometryCenter);
            List<GeometryObject> geometry = new List<GeometryObject>();
            geometry.AddRange(CreateTrapezes(wireCenters, extraOffset, transform));
            geometry.AddRange(BuildWires(transform, extraOffset, wireCenters));
            geometry.AddRange(BuildClamps(transform, extraOffset));
            return geometry;
        }

        /// <summary>
        /// Builds the hanger centered on the local origin.
        /// </summary>
        public override IList<GeometryObject> BuildGeometry(Transform transform)
        {
            return BuildGeometry(transform, XYZ.Zero);
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            RuleGroup snappedMepGroup = null;
            // The single manual case applies only when the hanger is not distributed and exactly
            // one element was passed.
            bool isSingleManual = !Settings.IsDistributed && galrinix.Count() == 1;
            Transform revitLinkTransform = null;
            IEnumerable<Element> snappedElements;

            if (isSingleManual)
            {
                Element mep = galrinix.FirstOrDefault();
                // A null IncludeInsulation counts as false when measuring the outer size.
                Galrinix.MepSize mepSize = Galrinix.Revit.MepUtils.GetOuterMepSize(mep, Settings.IncludeInsulation ?? false, true);
                revitLinkTransform = HangerAlignUtils.GetRevitLinkTransform(Settings, Document);
                // Elements with a geometry instance take its origin, mapped into host coordinates.
                // Otherwise the center of the transformed location line is used, and without
                // either no group is made.
                XYZ position = GeometryUtils.ExtractGeometryInstance(mep) is GeometryInstance instance ? revitLinkTransform.OfPoint(instance.Transform.Origin) : null;

                if (position == null)
                {
                    Line transformedOriginalLocationCurve = ElementLocation.GetTransformedLocationCurveLine(mep, revitLinkTransform);

                    if (transformedOriginalLocationCurve != null)
                    {
                        position = GeometryUtils.GetCenter(transformedOriginalLocationCurve);
                    }
                }

                if (position != null)
                {
                    // The single tier spans half the outer height below and above the element's Z;
                    // for Z = 10 and height 0.5 the bounds are 9.75 and 10.25.
                    double offset = mepSize.Height / 2;
                    RuleTierGroup subGroup = new RuleTierGroup(galrinix.ToList(), position.Z - offset, offset, position.Z + offset, offset);
                    snappedMepGroup = new RuleGroup(new List<RuleTierGroup> { subGroup }, 0);
                }
            }
            else
            {
                // When the settings have no rule, a copy of the default rule is used.
                DirectHangerPlacementRuleModel rule = Properties.Rule ?? HangerAlignUtils.DefaultRule.Clone();
                // The origin is mapped back through the inverse link transform so grouping works
                // in the elements' own coordinates.
                IEnumerable<RuleGroup> groups = TraverseGroupingUtils.GroupByRules(galrinix, rule, Properties.IncludeInsulation ?? false,
                    HangerAlignUtils.GetRevitLinkTransform(Settings, Document).Inverse.OfPoint(origin));

                if (!groups.Any() && !clearOutOfScope) // Scenario where we snap hanger over mep in wrong location, but still need hanger attributes
                {
                    // Elements without a location line are left out of the fallback center.
                    XYZ galrinixCenter = GeometryUtils.GetCenter(galrinix.Select(mep =>
                    {
                        Line locationLine = ElementLocation.GetLocationCurveLine(mep);
                        return locationLine != null ? GeometryUtils.GetCenter(locationLine) : null;
                    }).Where(c => c != null));
                    groups = TraverseGroupingUtils.GroupByRules(galrinix, rule, Properties.IncludeInsulation ?? false, galrinixCenter);
                }

                // Keeps the first group with the most elements. When groups is empty the predicate
                // never runs and the result is null.
                snappedMepGroup = groups.FirstOrDefault(g => g.AllGalrinix.Count() == groups.Select(gr => gr.AllGalrinix.Count()).Max());
            }

            _snappedMepGroup = snappedMepGroup; //so rest of the methods dont use base but new method for snap directions

            if (snappedMepGroup != null)
            {
                snappedElements = snappedMepGroup.AllGalrinix;
            }
            else
            {
                // An empty list is passed to the base when nothing was grouped.
                snappedElements = new List<Element>();
            }

            base.RefreshSnappingProperties(origin, snappedElements, clearOutOfScope);

            if (snappedMepGroup == null)
            {
                //for clearing view if not snapped, null refreshes it
                return;
            }

            // A missing first tier counts as not inverted.
            bool isInverted = _hanger.Properties.Trapezes.FirstOrDefault()?.IsInverted ?? false;
            double minTierTop = snappedMepGroup.SubGroups.Select(sg => sg.TopOffset).Min();
            double minTierBot = snappedMepGroup.SubGroups.Select(sg => sg.BotOffset).Min();
            double minOffset = 0;

            // The reference offset is the mean of the smallest top and bottom offsets for
            // double-sided tiers. Otherwise it is the smallest top offset when inverted and the
            // smallest bottom offset when not; with tops min 0.3 and bottoms min 0.1 these give
            // 0.2, 0.3 and 0.1.
            if (_hanger.Properties.Trapezes.FirstOrDefault().IsDoubleSided)
            {
                minOffset = (minTierTop + minTierBot) / 2;
            }
            else
            {
                minOffset = isInverted ? minTierTop : minTierBot;
            }

            var defaultRadius = snappedMepGroup.Length;
            var galrinixRadius = GetMaxMepSize(snappedMepGroup, origin, revitLinkTransform, snappedElements, isSingleManual);
            // The hanger spans the group length plus the largest element size found by
            // GetMaxMepSize.
            var groupWidth = defaultRadius + galrinixRadius;

            var oldCount = Properties.Trapezes.Count;
            double prevOffset = 0;
            // Tiers are rebuilt from the lowest bottom offset upward. prevOffset passes each
            // GetTier the sum of the earlier tiers' offsets. The old list is passed in as well,
            // and ToList finishes before the assignment, so every call sees the old tiers.
            Properties.Trapezes = snappedMepGroup.SubGroups.OrderBy(sg => sg.BotOffset).Select((sg, indexer) =>
            {
                var tierModel = sg.GetTier(indexer, minOffset, prevOffset, Properties.Trapezes);
                prevOffset += tierModel.Offset;
                return tierModel;
            }).ToList();
            var newCount = Properties.Trapezes.Count;
            // A positive difference means tiers were added; wire tier covers grow or shrink by it
            // below.
            var tierDifference = newCount - oldCount;

            var groupLength = groupWidth + Properties.LeftWire.Diameter + Properties.RightWire.Diameter + Properties.LeftWire.Strut + Properties.RightWire.Strut;
            // The default width adds both wire diameters and twice the common strut to the group
            // width.
            var groupWidthDefault = groupWidth + Properties.LeftWire.Diameter + Properties.RightWire.Diameter + (Properties.Strut * 2);
            foreach (var trapezeWireModel in Properties.TrapezeWireModels)
            {
                // Wires whose range reaches past the new tier count are clamped. With 2 tiers,
                // start 3 and cover 1 give newCount - start = -1, so cover becomes 1 and start 0.
                // Start 0 and cover 3 give cover 2 and start 0.
                if (trapezeWireModel.TierStart + trapezeWireModel.TierCover >= newCount)
                {
                    trapezeWireModel.TierCover = (newCount - trapezeWireModel.TierStart) >= 1 ? (newCount - trapezeWireModel.TierStart) : 1;
                    trapezeWireModel.TierStart = (newCount - trapezeWireModel.TierStart) >= 1 ? trapezeWireModel.TierStart : 0;
                }
                else
                {
                    // Ranges still inside the tier count shift their cover by the tier difference
                    // but never drop below 1.
                    trapezeWireModel.TierCover = Math.Max(1, trapezeWireModel.TierCover + tierDifference);
                }
            }
            // A single tier always spans every wire.
            if (newCount == 1)
            {
                Properties.Trapezes.FirstOrDefault().RodStart = 0;
                Properties.Trapezes.FirstOrDefault().RodCover = Properties.TrapezeWireModels.Count;
            }
            groupLength = groupWidthDefault;
            // The right wire sits one diameter in from the far edge; width 2, diameters 0.05 and
            // strut 0.1 give 2.3, so the shift is 2.25.
            Properties.RightWire.Shift = groupLength - Properties.RightWire.Diameter;
            Properties.MepGroupSettings.DistanceBetweenGalrinix = groupWidth;
            // Widths read RodStart, RodCover and wire shifts, so this runs after those are
            // updated, and before the hardware count.
            RefreshTrapezeWidth();
            Properties.RefreshHardwareQuantity();

            _snappedMepGroup = snappedMepGroup;

            // Clamp refresh errors are logged and not rethrown, so the snapping update above is
            // kept.
            try
            {
                ClampBuilderManager.RefreshClampSettings(Document, Properties, GetNewAlignedDirectShapeTransform(origin));
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception, "There was an error trying to refresh clamp properties for " + Settings.Name);
            }
        }

        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            // Wire points are computed in local space as in BuildGeometry and then mapped through
            // the given transform.
            XYZ geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);
            List<XYZ> wires = GetDirectShapeWires(Transform.CreateTranslation(XYZ.Zero), geometryCenter);
            wires.ForEach((lowestWirePoint, index) =>
            {
                XYZ wirePoint = transform.OfPoint(lowestWirePoint);
                // Wire centers come from TrapezeWireModels in the same order, so the index selects
                // the matching wire.
                TrapezeWireModel wire = Properties.TrapezeWireModels.ElementAt(index);

                if (wire == null)
                {
                    return;
                }

                IAttachable attachableAbove = Attachable.GetAttach(
                    Properties.RodAttachmentSettings.Type,
                    Properties.RodAttachmentSettings.AttachedToUniqueId);

                double anchorDeckOffset = GlobalHangerSettings.AnchorDeckOffsetSettings.DeckOffset;

                (XYZ firstPoint, Element attachedElement) = attachableAbove.GetAttachPosition(wirePoint, doc, null);
                // Floor attachments add the global anchor deck offset; other elements add none.
                double toDeckOffset = isFloor(attachedElement) ? anchorDeckOffset : 0;
                // Length runs from the wire point up to the attach point. Attach Z 20, deck offset
                // 0.1 and wire Z 12 give 8.1; with no attach point the length is 1.
                wire.Length = firstPoint != null ? firstPoint.Z + toDeckOffset - wirePoint.Z : 1;

                // Without secondary anchor dimensions the free anchor point sits on the attach
                // point.
                XYZ freeAnchorPointOffset = wire.WireSecondaryAnchorDimensions?.GetHangerPointOffset() ?? XYZ.Zero;

                // Each wire's total length is computed from its own values.
                wire.TotalLength =
                    _hanger.GetHangerBodyLength() +
                    wire.GetLockingDeviceToAttachmentDist() +
                    WireGeometryUtils.GetWireLoopLength(WireLoop.CreateDefaultWireJoinLoop(wire.Diameter));

                // The attach point lies straight above the wire point at the computed length.
                XYZ attachPoint = new XYZ(wirePoint.X, wirePoint.Y, wirePoint.Z + wire.Length);

                System.Numerics.Vector3 freeAnchorPoint = (attachPoint + freeAnchorPointOffset).AsVector3();
                wire.Point = freeAnchorPoint;
                // The wire's field point is stored under the same index.
                RefreshFieldPointsAttachment(wirePoint, wire, index, transform);
            });
        }

        public override Transform GetNewAlignedDirectShapeTransform(XYZ oldPosition)
        {
            Transform linkTransform = HangerAlignUtils.GetRevitLinkTransform(Settings, Document);
           
            // A single non-distributed element sets the transform by itself, with the fitting
            // rotation setting applied.
            if (!Settings.IsDistributed && _snappedMepGroup?.AllGalrinix?.Count() == 1)
            {
                Element snappedElement = _snappedMepGroup.AllGalrinix.FirstOrDefault();

                return HangerAlignUtils.GetAlignedTransform(
                    snappedElement,
                    oldPosition,
                    Settings.Rotation,
                    linkTransform,
                    Settings.IncludeInsulation.GetValueOrDefault());
            }

            // Stays null when no group is stored or the group gives no direction or center.
            Transform transform = null;
            XYZ direction = _snappedMepGroup?.Direction;

            XYZ center = _snappedMepGroup?.ComputeMidpointBetweenExtremeEdges(Settings.IncludeInsulation.GetValueOrDefault());

            if (direction != null && center != null)
            {
                // Center and direction are mapped from link into host coordinates.
                center = linkTransform.OfPoint(center);
                direction = linkTransform.OfVector(direction);
                bool isInverted = _hanger.Properties.Trapezes.FirstOrDefault()?.IsInverted ?? false;
                double zCoordinate = 0;
                double minTierTop = _snappedMepGroup.SubGroups.Select(sg => sg.TopOffset).Min();
                double minTierBot = _snappedMepGroup.SubGroups.Select(sg => sg.BotOffset).Min();
                // The same reference offset as in snapping sets the height, raised by the link
                // origin's Z.
                if (_hanger.Properties.Trapezes.FirstOrDefault().IsDoubleSided)
                {
                    zCoordinate = (minTierTop + minTierBot) / 2;
                }
                else
                {
                    zCoordinate = isInverted ? minTierTop : minTierBot;
                }
                zCoordinate += linkTransform.Origin.Z;
                center = new XYZ(center.X, center.Y, zCoordinate);//need to move it down to mutch with hanger shifting

                Line directionLine = Line.CreateBound(center, center + direction);
                // Projecting the old position onto the run line keeps the hanger where it was
                // along the run while centering it across the group.
                center = oldPosition.ProjectOnto(directionLine);

                // fallback for comparising mep distance to point instead of traversed line
                // should not be needed but just in case
                Dictionary<Line, double> distances = _snappedMepGroup.AllGalrinix
                    .Select(mep => mep != null ? ElementLocation.GetTransformedLocationCurveLine(mep, linkTransform) : null)
                    .Where(line => line != null)
                    .ToList()
                    .ToDictionary(line => line, line => line.Distance(center.ProjectOnto(line)));

                // When every element line is farther than SNAPPING_E from the center, the center
                // moves to whichever projected end of the closest line lies nearer.
                if (distances.All(distance => distance.Value > Static.Constants.Geometry.SNAPPING_E))
                {
                    Curve mepTravellingLine = distances.OrderBy(distance => distance.Value).Select(distance => distance.Key).FirstOrDefault();
                    XYZ projectedStart = mepTravellingLine.GetEndPoint(0).ProjectOnto(directionLine);
                    XYZ projectedEnd = mepTravellingLine.GetEndPoint(1).ProjectOnto(directionLine);
                    center = center.DistanceTo(projectedStart) < center.DistanceTo(projectedEnd)
                        ? projectedStart
                        : projectedEnd;
                }

                Transform translation = Transform.CreateTranslation(center);
                // The direction is flattened to the XY plane and the local Y axis is rotated onto
                // it, so the hanger stays level.
                XYZ flatDirection = new XYZ(direction.X, direction.Y, 0).Normalize();
                transform = translation.Multiply(GeometryUtils.GetRotationTransformByTwoVectors(XYZ.BasisY, flatDirection));
            }

            return transform;
        }

        /// <summary>
        /// Builds each tier at the running sum of tier offsets above center in Z, moved in X by
        /// half the left wire's shift, and adds its hardware at the same point.
        /// </summary>
        public virtual IEnumerable<GeometryObject> CreateTrapezes(List<XYZ> wiresCenters, XYZ center, Transform transform)
        {
            List<GeometryObject> geometry = new List<GeometryObject>();
            double totalTrapezeOffset = 0;

            for (int i = 0; i < Properties.Trapezes.Count; i++)
            {
                TrapezeModel tier = Properties.Trapezes[i];
                // The offset is added before use, so even the first tier is raised by its own
                // offset.
                totalTrapezeOffset += tier.Offset;

                // Tiers covering a single rod get no geometry.
                if (tier.RodCover > 1)
                {
                    TrapezeWireModel leftWire = Properties.LeftWire;
                    TrapezeWireModel rightWire = Properties.RightWire;
                    double wholeGroupRadius = Properties.RightWire.Shift;
                    XYZ pointOffset = center
                        + new XYZ(leftWire.Shift / 2, 0, totalTrapezeOffset)
                        - new XYZ((wholeGroupRadius - rightWire.Shift) / 2, 0, 0);

                    geometry.AddRange(CableHangerTierBuilder.BuildGeometry(tier, Properties, transform, pointOffset));
                    geometry.AddRange(Geometry.Hardware.HardwareUtils.CreateHardware(tier, Properties.HasCenterWire, Properties.TrapezeWireModels, wiresCenters, pointOffset, transform));
                }
            }
            return geometry;
        }

        /// <summary>
        /// Moves the center down by the first tier's total channel height and sideways by half the
        /// gap between (left offset minus left radius) and (right offset minus right radius). Left
        /// 0.2, right 0.1 and radii 0.05 give (0.15 - 0.05) / 2 = 0.05. With no tiers the result is
        /// the origin.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center)
        {
            TrapezeModel trapeze = Properties.Trapezes.FirstOrDefault();

            if (trapeze == null)
            {
                return XYZ.Zero;
            }

            double leftOffset = trapeze.LeftOffset;
            double rightOffset = trapeze.RightOffset;
            double totalChannelHeight = trapeze.GetTotalChannelHeight();
            double leftWirRadius = Properties.LeftWire.Radius;
            double rightWirRadius = Properties.RightWire.Radius;

            XYZ topWoooddowelOffsetToPipeCenter = new XYZ(0, 0, totalChannelHeight);
            XYZ centeringByWiresSizes = new XYZ((leftOffset - leftWirRadius - (rightOffset - rightWirRadius)) / 2, 0, 0);

            return center - topWoooddowelOffsetToPipeCenter - centeringByWiresSizes;
        }

        /// <summary>
        /// A single manual rectangular elbow is measured along its center line. At default rotation
        /// the size is twice the length beyond the origin's projection: length 4 with the origin
        /// projected 1 from the start gives 6. Otherwise the group's radius sum between extreme
        /// edges is used.
        /// </summary>
        private double GetMaxMepSize(RuleGroup group, XYZ origin, Transform revitLinkTransform, IEnumerable<Element> galrinix, bool isSingleManual)
        {
            Element mep = galrinix.FirstOrDefault();
            if (isSingleManual && mep.IsElbow() && Galrinix.Revit.Filters.MepFilter.IsRectMepSystem(mep, true))
            { 
                Line centerLine = HangerAlignUtils.GetSquareDuctElbowCenterLine(mep, Settings.Rotation, Settings.IncludeInsulation.GetValueOrDefault(), 
                    revitLinkTransform, out XYZ hangerCenter);

                if (Settings.Rotation == HangerFittingRotation.DEFAULT)
                {
                    XYZ projectedCenter = centerLine.Project(origin)?.XYZPoint;
                    return (centerLine.Length - centerLine.GetEndPoint(0).DistanceTo(projectedCenter)) * 2;
                }

                return centerLine.Length;
            }

            return group.ComputeSumOfRadiusBetweenExtremeEdges(Settings.IncludeInsulation.GetValueOrDefault());
        }

        #region Common API is same as for quick hanger, wrong design for abstract

        /// <summary>
        /// Each width runs from the left edge of the wire at RodStart to the right edge of the last
        /// covered wire. Shifts 0.5 and 1.5 with diameter 0.05 give 1.05. RodStart + RodCover - 1
        /// must be a valid wire index.
        /// </summary>
        private void RefreshTrapezeWidth()
        {
            Properties.Trapezes.ForEach(tier =>
            {
                TrapezeWireModel leftWire = Properties.TrapezeWireModels[tier.RodStart];
                TrapezeWireModel rightWire = Properties.TrapezeWireModels[tier.RodStart + tier.RodCover - 1];
                tier.TrapezeWidth = rightWire.Shift + rightWire.Diameter - leftWire.Shift;
            });
            // Rod shifts are refreshed after the widths they depend on.
            Properties.RefreshRodShifts();
        }

        /// <summary>
        /// Field points are keyed by wire index: an existing one takes the wire's point, otherwise
        /// one is added. A null list is left untouched.
        /// </summary>
        private void RefreshFieldPointsAttachment(XYZ wireBottomPoint, WireModel wire, int index, Transform transform)
        {
            if (Properties.FieldPoints != null)
            {
                var fieldPointModel = Properties.FieldPoints.FirstOrDefault(point => point.Id == index);

                if (fieldPointModel == null)
                {
                    Properties.FieldPoints.Add(new FieldPointModel(index, wire.Point));
                }
                else
                {
                    fieldPointModel.Point = wire.Point;
                }
            }
        }

        private List<XYZ> GetDirectShapeWires(Transform transform, XYZ center)
        {
            TrapezeModel trapeze = Properties.Trapezes.FirstOrDefault();

            if (trapeze == null)
            {
                return new List<XYZ>();
            }

            double leftOffset = trapeze.LeftOffset;
            int tiersCount = Properties.Trapezes.Count();
            double leftWireRadius = Properties.LeftWire.Radius;

            // For each wire, indexer is tiersCount - TierCover - TierStart, and the offsets of
            // tiers 0 through indexer are summed. With 3 tiers, start 0 and cover 2 that sums
            // tiers 0 and 1, and the wire drops by that sum beyond its OffsetBot.
            return Properties.TrapezeWireModels.Select(wire =>
            {
                int indexer = tiersCount - wire.TierCover - wire.TierStart;

                double totalTierOffset = 0;
                for (int i = indexer; i >= 0; i--)
                {
                    totalTierOffset += Properties.Trapezes[i].Offset;
                }
                XYZ pPoint = GetWireCenter(center, -XYZ.BasisX, wire.Radius, leftOffset - leftWireRadius + wire.Shift, wire.OffsetBot - totalTierOffset);

                return transform.OfPoint(pPoint);
            }).ToList();
        }

        /// <summary>
        /// Moves along wireDirection by half the tier width plus both offsets minus both wire
        /// radii, then back by the cylinder radius plus rod offset, then down by the bottom offset.
        /// Width 2, offsets 0.2 and radii 0.05 give (2 + 0.4 - 0.1) / 2 = 1.15.
        /// </summary>
        private XYZ GetWireCenter(XYZ center, XYZ wireDirection, double cylinderRadius, double trapezedRodOffset, double trapezedRodOffsetBot)
        {
            TrapezeModel trapeze = Properties.Trapezes.FirstOrDefault();

            if (trapeze == null)
            {
                return XYZ.Zero;
            }

            double tierWidth = Properties.Width;
            double leftOffset = trapeze.LeftOffset;
            double rightOffset = trapeze.RightOffset;
            double leftWirRadius = Properties.LeftWire.Radius;
            double rightWirRadius = Properties.RightWire.Radius;
            double trapezeOffset = (tierWidth + leftOffset + rightOffset - leftWirRadius - rightWirRadius) / 2;
            XYZ radialDirection = wireDirection.Multiply(trapezeOffset);
            XYZ zOffset = wireDirection.Multiply(-cylinderRadius - trapezedRodOffset);

            XYZ zOffsetBottom = new XYZ(0, 0, trapezedRodOffsetBot);
            return center + radialDirection + zOffset - zOffsetBottom;
        }

        private IEnumerable<GeometryObject> BuildClamps(Transform transform, XYZ center)
        {
            // No clamps are built when the clamp type is None or the list is empty.
            if (Properties.ClampType == PipeClampTypes.None || !Properties.Clamps.Any())
            {
                return Enumerable.Empty<GeometryObject>();
            }

            // Clamps are built against the MEP document and its link transform, which may differ
            // from the hanger's document.
            HangerDocumentInfo info = Document.GetDocumentInfo(Properties);

            return ClampBuilderManager.BuildGeometry(
                info.MepDocument,
                Properties,
                transform,
                center,
                info.GetRevitLinkTransform());
        }

        private IEnumerable<GeometryObject> BuildWires(Transform transform, XYZ hangerCenter, List<XYZ> wireCenters)
        {
            List<GeometryObject> geometry = new List<GeometryObject>();
            Properties.TrapezeWireModels.ForEach((wire, index) =>
            {
                XYZ wireCenter = wireCenters.ElementAtOrDefault(index);
                // Wire side: with equal Y, a larger X than the hanger center means right;
                // otherwise a larger Y means right.
                bool isMepRightSide = (hangerCenter.Y == wireCenter.Y) ? (wireCenter.X - hangerCenter.X) > 0 : (wireCenter.Y - hangerCenter.Y) > 0;
                XYZ point = wire.GetWireTopHardwarePoint(wireCenter.AsPoint()).AsXYZ();
                geometry.AddRange(WireGeometryUtils.CreateWireGeometry(wire, wireCenter, point, transform, Document, isMepRightSide));
            });
            return geometry;
        }

        #endregion
    }
}
