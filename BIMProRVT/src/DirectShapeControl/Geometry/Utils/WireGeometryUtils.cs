/*
 * Builds Revit geometry for a hanging wire and its hardware, plus an L-shaped clip. A wire starts
 * with CreateTopHangerAttachment, which picks anchor, secondary anchor and coupler builders from
 * singleton managers by the wire's types and chains their transforms. CreateWireGeometry then adds
 * a cylinder and centerline for the straight segment and hands the segment's upper end to
 * CreateDefaultWireJoinLoop. That method places a loop path from CreateWireLoopPath or its
 * mirrored twin, sweeps a circular wire section along it, and adds a joint cylinder. Each piece is
 * built from local points, and the caller's transform is applied to it or passed to the builder
 * that makes it.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Anchors;
using DirectShapeControl.Geometry.Anchors.Management;
using DirectShapeControl.Geometry.CableHangerSystems;
using DirectShapeControl.Geometry.PrimaryAnchors;
using DirectShapeControl.Geometry.Couplers.Management;
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Geometry.PrimaryAnchors.Builders;
using GeometryConstants = DirectShapeControl.Static.Constants.Geometry;
using StrapConstants = DirectShapeControl.Static.Constants.Geometry.CableStrap;

namespace DirectShapeControl.Geometry.Utils
{
    static class WireGeometryUtils
    {
        /// <summary>
        /// Sweeps a circle of the wire's radius along the loop path to make one solid, and
        /// isInverted picks the mirrored path. The sweep attaches the profile at the start of the
        /// first path curve (index 0, parameter 0). That curve is a vertical rod, so a profile in
        /// the local XY plane lies across the path there.
        /// </summary>
        public static GeometryObject CreateWireLoopGeometry(WireLoop wireLoop, Transform transform, bool isInverted = false)
        {
            CurveLoop rods = isInverted ? CreateLeftSideWireLoopPath(wireLoop) : CreateWireLoopPath(wireLoop);

            // Create connect ends
            double circleRadius = 0.5 * wireLoop.WireDiameter;
            // The profile center is read from the path before rods.Transform runs. Path and
            // profile are then each moved by the same transform exactly once. Reading it after the
            // path is transformed would apply the transform to the profile twice.
            XYZ circleCenter = rods.First().GetEndPoint(0);

            // The circle is made of two half arcs in the local XY plane, so the profile is a
            // closed loop of two bound curves.
            Arc upperConnectEnd = Arc.Create(circleCenter, circleRadius, 0, System.Math.PI, XYZ.BasisX, XYZ.BasisY);
            Arc bottomConnectEnd = Arc.Create(circleCenter, circleRadius, System.Math.PI, 2 * System.Math.PI, XYZ.BasisX, XYZ.BasisY);

            rods.Transform(transform);
            CurveLoop connectEnds = new CurveLoop();
            connectEnds.Append(upperConnectEnd);
            connectEnds.Append(bottomConnectEnd);
            connectEnds.Transform(transform);

            return GeometryCreationUtilities.CreateSweptGeometry(rods, 0, 0, new List<CurveLoop> { connectEnds });
        }

        /// <summary>
        /// Makes two separate solids, each a plate of MaterialThickness: a vertical bottom leg with
        /// a side hole and a horizontal top leg with a top hole. For example, with Height 2 and
        /// thickness 0.25, legHeight is 1.75 and the bottom leg's center sits 1.125 below topPoint.
        /// The bottom leg then spans from 2 below to 0.25 below topPoint. The top leg rises from
        /// 0.25 below topPoint to topPoint, so the clip's total height equals Height.
        /// </summary>
        public static IList<GeometryObject> CreateLClipGeometry(
          Transform transform, 
          XYZ topPoint, 
          LClipDimensions dimensions, 
          bool isInverted)
        {           
            // Bottom leg
            double materialThickness = dimensions.MaterialThickness.Value;
            double sideHoleDiameter = 0.5 * dimensions.SideHoleDiameter.Value; // radius of circle
            double materialWidth = dimensions.MaterialWidth.Value; // width of rectangle
            double topExtention = dimensions.TopExtension.Value; // depth of rectangle in top leg creation
            double legHeight = dimensions.Height.Value - materialThickness;

            // The bottom profile is centered half a thickness on the -X side of topPoint and is
            // later extruded one thickness along local +X.
            double rectCenterPlanePosition = topPoint.X - 0.5 * materialThickness;
            double rectCenterVerticalPosition = topPoint.Z - materialThickness - 0.5 * legHeight;
            XYZ rectCenterPoint = new XYZ(rectCenterPlanePosition, topPoint.Y, rectCenterVerticalPosition);

            CurveLoop bottomRect = GeometryUtils.CreateRectangleExtrusionProfile(
                center: rectCenterPoint, 
                widthDir: XYZ.BasisY, 
                heightDir: XYZ.BasisZ, 
                width: materialWidth, 
                height: legHeight, 
                transform: transform);
            CurveLoop sideHole = GeometryUtils.CreateCircleExtrusionProfile(rectCenterPoint, XYZ.BasisX, sideHoleDiameter, transform);
            // The hole loop is passed together with the outer rectangle, so Revit extrudes it as
            // an opening through the plate. The profiles were already transformed by the helper,
            // so only the extrusion direction still needs transform.OfVector.
            Solid bottomLeg = GeometryCreationUtilities.CreateExtrusionGeometry(
                new[] { bottomRect, sideHole }, 
                transform.OfVector(XYZ.BasisX), 
                materialThickness);


            // Top leg
            double topLegRectHeight = topExtention;

            XYZ topLegRectCenter = GetTopRectCenterPoint(topPoint, topExtention, materialThickness, isInverted);
            // The top rectangle lies flat in XY. It is topExtension long along X and materialWidth
            // wide along Y, so it matches the bottom leg's width.
            CurveLoop topRect = GeometryUtils.CreateRectangleExtrusionProfile(
                center: topLegRectCenter,
                widthDir: XYZ.BasisX,
                heightDir: XYZ.BasisY,
                width: topLegRectHeight,
                height: materialWidth,
                transform: transform);

            CurveLoop topHole = GeometryUtils.CreateCircleExtrusionProfile(topLegRectCenter, XYZ.BasisZ, 0.5 * dimensions.TopHoleDiameter.Value, transform);
            // Extruded up along local Z by one thickness from topPoint.Z - materialThickness, so
            // its upper face ends at topPoint.Z.
            Solid topLeg = GeometryCreationUtilities.CreateExtrusionGeometry(
                new[] { topRect, topHole },
                transform.OfVector(XYZ.BasisZ),
                materialThickness);

            return new List<GeometryObject>() { bottomLeg, topLeg };
        }

        /// <summary>
        /// Overload that also places a wire locking device. Its output order is: top attachment
        /// pieces, locking device, wire cylinder, centerline, then join loop pieces. The join loop
        /// here always uses the non-inverted default.
        /// </summary>
        public static IList<GeometryObject> CreateWireGeometry(
          WireModel wire,
          XYZ wireGeometryStart,
          XYZ hangerCentralAxisTopPoint,
          XYZ wireLockingDeviceStart,
          Transform transform,
          Document document)
        {
            
            List<GeometryObject> geometryObjects = new List<GeometryObject>();

            var topAttachmentGeometry = CreateTopHangerAttachment(wire, hangerCentralAxisTopPoint, transform, document);
            geometryObjects.AddRange(topAttachmentGeometry);

            // WireLockingDevice
            WireLockingDeviceDimensions wireLockingDeviceDimensions = wire.WireLockingDeviceDimensions;
            // The builder is chosen by the device type from a singleton manager. The device is
            // placed at its own start point, not derived from wireGeometryStart.
            IWireLockingDeviceBuilder builder = WireLockingDeviceBuildersManager.GetInstance().GetWireLockingDeviceBuilderByType(
                                                                                wireLockingDeviceDimensions.WireLockingDeviceType);
            IList<GeometryObject> wireLockingDeviceGeometry = builder.CreateGeometry(wireLockingDeviceDimensions, wireLockingDeviceStart, transform);
            geometryObjects.AddRange(wireLockingDeviceGeometry);


            // The straight segment runs up from wireGeometryStart by this distance, and its top
            // end, attachmentCenter, is where the join loop starts. For example, start Z 10 and
            // distance 2 give a segment from Z 10 to 12 and a loop starting at Z 12.
            double lockingDeviceToAttachmentDist = wire.GetLockingDeviceToAttachmentDist();
            double cylinderStartZcoord = wireGeometryStart.Z + lockingDeviceToAttachmentDist;

            XYZ attachmentCenter = new XYZ(
                wireGeometryStart.X,
                wireGeometryStart.Y,
                cylinderStartZcoord
                );

            Solid wireConnectingPartGeometry = GeometryUtils.CreateCylinder(
              wireGeometryStart,
                XYZ.BasisZ,
              lockingDeviceToAttachmentDist,
                0.5 * wire.Diameter,
                transform
              );

            geometryObjects.Add(wireConnectingPartGeometry);

            // The centerline is added as a separate curve object next to the solid, using the same
            // transform.
            Curve connectingLine = Line.CreateBound(wireGeometryStart, wireGeometryStart + XYZ.BasisZ.Multiply(lockingDeviceToAttachmentDist))
                                                                       .CreateTransformed(transform);
            geometryObjects.Add(connectingLine);

            List<GeometryObject> jointLoopGeometry = CreateDefaultWireJoinLoop(
              attachmentCenter,
              wire.Diameter,
              transform);

            geometryObjects.AddRange(jointLoopGeometry);
            return geometryObjects;
        }

        /// <summary>
        /// Builds the anchor stack at the top of the hanger. It returns an empty list when the wire
        /// has no primary anchor dimensions. It also returns an empty list when the primary needs a
        /// secondary anchor and none is set, in which case not even the primary is drawn. Shifting
        /// hangerCentralAxisTopPoint below only reassigns the local parameter, so the caller's
        /// point does not move.
        /// </summary>
        public static List<GeometryObject> CreateTopHangerAttachment(
            WireModel wire,
            XYZ hangerCentralAxisTopPoint,
            Transform transform,
            Document document)
        {
            List<GeometryObject> topAttachmentGeometryObjects = new List<GeometryObject>();


            Transform primaryAnchorTransform = transform;
            var primaryAnchorDimensions = wire.WirePrimaryAnchorDimensions;
            if (primaryAnchorDimensions is null)
            {
                return topAttachmentGeometryObjects;
            }

            WireAttachmentDimensions wireSecondaryAnchorDimensions = null;
            // This is the first connection size, or 0 when the list is null or empty. It becomes
            // the offset passed to a description-based anchor builder and the length of any
            // coupler.
            double anchorOffset = primaryAnchorDimensions
                                            ?.ConnectionSizes
                                            ?.FirstOrDefault()
                                            ?? 0;

            if (primaryAnchorDimensions?.RequireSecondary == true)
            {
                wireSecondaryAnchorDimensions = wire.WireSecondaryAnchorDimensions;
                if (wireSecondaryAnchorDimensions is null)
                {
                    return topAttachmentGeometryObjects;
                }


                ISecondaryAnchorBuilder secondaryAnchorBuilderByType = WireAttachmentsBuildersManager.GetInstance()
                                                                                                     .GetSecondaryAnchorBuilderByType(wireSecondaryAnchorDimensions.WireSecondaryAnchorType);

                // The secondary anchor is drawn non-inverted, at the unshifted top point and with
                // the caller's transform.
                IList<GeometryObject> secondaryAnchorGeometry = secondaryAnchorBuilderByType.CreateGeometry(
                  transform,
                  hangerCentralAxisTopPoint,
                  wire,
                  false);

                // The secondary builder reports where the primary anchor connects to it, given the
                // primary's connector type and insert. Multiplying it onto the caller's transform
                // places the primary in the secondary's frame before the outer transform applies.
                // Without a secondary, primaryAnchorTransform stays the caller's transform.
                Transform connectedPrimaryAnchorTransfrom = secondaryAnchorBuilderByType.GetConnectionTransform(
                  primaryAnchorDimensions.ConnectorType,
                  wire,
                  primaryAnchorDimensions.AvaliableInsert);

                topAttachmentGeometryObjects.AddRange(secondaryAnchorGeometry);

                // transform primary anchor transform based on transform of secondary anchor
                primaryAnchorTransform = primaryAnchorTransform.Multiply(connectedPrimaryAnchorTransfrom);

            }

            // There are two routes. A typed primary anchor comes from PrimaryAnchorBuilderManager.
            // When the type is None, a document-bound builder is looked up by the dimensions'
            // Description.
            if (wire.WirePrimaryAnchorType != DirectShapeModel.Enums.RodTopHardware.None)
            {            
                var primaryAnchorBuilder = PrimaryAnchors.PrimaryAnchorBuilderManager.GetInstance().GetBuilder(wire.WirePrimaryAnchorType, primaryAnchorDimensions);

                // With a female secondary anchor, the typed primary is lowered by the builder
                // offset plus AvaliableInsert. For example, offset 0.1 and insert 0.05 move the
                // point down 0.15.
                if (wireSecondaryAnchorDimensions != null && wireSecondaryAnchorDimensions.ConnectorType == DirectShapeModel.Enums.BoltConnectorType.Female)
                {
                    double offset = primaryAnchorBuilder.GetOffset();
                    hangerCentralAxisTopPoint -= XYZ.BasisZ.Multiply(offset + primaryAnchorDimensions.AvaliableInsert);
                }          
                
                IEnumerable<GeometryObject> primaryAnchorGeometry = primaryAnchorBuilder.CreateGeometry(primaryAnchorTransform, hangerCentralAxisTopPoint, document);
                topAttachmentGeometryObjects.AddRange(primaryAnchorGeometry);
            }
            else
            {
                IAnchorBuilder primaryAnchorBuilder = AnchorBuilderManager.GetInstance(document)
                                                                          .GetAnchorGeometry(primaryAnchorDimensions.Description);
                // The description route raises the point by the builder's offset instead and
                // passes anchorOffset to the builder.
                hangerCentralAxisTopPoint += XYZ.BasisZ.Multiply(primaryAnchorBuilder.GetOffset());
                topAttachmentGeometryObjects.AddRange(primaryAnchorBuilder.CreateGeometry(primaryAnchorTransform, hangerCentralAxisTopPoint, anchorOffset));
            }
            
            // A coupler is added only when the primary needs a secondary and both connectors are
            // male. In the typed route a male secondary means no shift happened, so the coupler
            // sits at the original top point. In the description route it sits at the raised
            // point. Its length is anchorOffset, read as fractional foot-inches.
            if (primaryAnchorDimensions.RequireSecondary 
                && primaryAnchorDimensions.ConnectorType == DirectShapeModel.Enums.BoltConnectorType.Male
                && wireSecondaryAnchorDimensions?.ConnectorType == DirectShapeModel.Enums.BoltConnectorType.Male)
            {
                Length anchorLength = new Length(anchorOffset, LengthUnits.FractionalFootInches);
                topAttachmentGeometryObjects.AddRange(CouplerBuilderManager.BuildCoupler(anchorLength, hangerCentralAxisTopPoint, primaryAnchorTransform));
            }

            return topAttachmentGeometryObjects;
        }

        /// <summary>
        /// Overload without a locking device. It keeps the same order and passes isInverted to the
        /// join loop, which moves the loop and joint to the +X side of the segment.
        /// </summary>
        public static IList<GeometryObject> CreateWireGeometry(
          WireModel wire,
          XYZ wireGeometryStart,
          XYZ hangerCentralAxisTopPoint,
          Transform transform,
          Document document,
          bool isInverted = false)
        {
            List<GeometryObject> geometryObjects = new List<GeometryObject>();

            var topAttachmentGeometry = CreateTopHangerAttachment(wire, hangerCentralAxisTopPoint, transform, document);
            geometryObjects.AddRange(topAttachmentGeometry);

            double lockingDeviceToAttachmentDist = wire.GetLockingDeviceToAttachmentDist();
            Solid wireConnectingPartGeometry = GeometryUtils.CreateCylinder(
              wireGeometryStart,
                XYZ.BasisZ,
              lockingDeviceToAttachmentDist,
                0.5 * wire.Diameter,
                transform
              );

            geometryObjects.Add(wireConnectingPartGeometry);

            Curve connectingLine = Line.CreateBound(wireGeometryStart, wireGeometryStart + XYZ.BasisZ.Multiply(lockingDeviceToAttachmentDist))
                                                                       .CreateTransformed(transform);
            geometryObjects.Add(connectingLine);

            double cylinderStartZcoord = wireGeometryStart.Z + lockingDeviceToAttachmentDist;
            XYZ attachmentCenter = new XYZ(
                wireGeometryStart.X,
                wireGeometryStart.Y,
                cylinderStartZcoord
                );

            List<GeometryObject> jointLoopGeometry = CreateDefaultWireJoinLoop(
              attachmentCenter,
              wire.Diameter,
              transform,
              isInverted);

            geometryObjects.AddRange(jointLoopGeometry);
            return geometryObjects;
        }

        /// <summary>
        /// The loop is laid out below loopStartPoint, then turned 180° about a line parallel to X
        /// through loopStartPoint. That turn maps (x, y, z) to (x, 2y0 - y, 2z0 - z). In transform
        /// * rotation the flip applies first and the caller's transform after. A loop center at z0
        /// - (H + E + R) therefore ends up at z0 + H + E + R, where H is the joint cylinder height,
        /// E the loop extension and R the loop radius. The loop thus sits above the joint, which
        /// spans z0 to z0 + H, and the path's tails point down.
        /// </summary>
        public static List<GeometryObject> CreateDefaultWireJoinLoop(XYZ loopStartPoint, double wireDiameter, Transform transform, bool isInverted = false)
        {
            Transform transform180Rotation = Transform.CreateRotationAtPoint(XYZ.BasisX, System.Math.PI, loopStartPoint);
            double circleRadius = 0.5 * StrapConstants.DEFAULT_WIRE_JOIN_LOOP_DIAMETER;

            // The loop and the joint cylinder both use the X this returns. The turn about X leaves
            // X unchanged, so they stay aligned.
            double halfDistanceToWireLoopCenter = GetHalfDistanceToWireJoinLoopCenter(wireDiameter, loopStartPoint, isInverted);
            XYZ joinLoopCenter = new XYZ(halfDistanceToWireLoopCenter, loopStartPoint.Y, loopStartPoint.Z - StrapConstants.JOINT_CYLINDER_HEIGHT - StrapConstants.WIRE_LOOP_EXTENSION - circleRadius);

            GeometryObject wireJioinLoopGeometry = CreateWireLoopGeometry(
                WireLoop.CreateDefaultWireJoinLoop(joinLoopCenter, wireDiameter),
              transform * transform180Rotation,
                isInverted);

            IEnumerable<GeometryObject> wireEndJointGeometry = CreateWireEndsJoint(
              new XYZ(halfDistanceToWireLoopCenter, loopStartPoint.Y, loopStartPoint.Z),
              transform,
              wireDiameter);

            List<GeometryObject> joinLoopGeometry = new List<GeometryObject> { wireJioinLoopGeometry };
            joinLoopGeometry.AddRange(wireEndJointGeometry);
            return joinLoopGeometry;
        }

        /// <summary>
        /// Measures only the non-inverted path, including its rods and tail, whatever side the loop
        /// is drawn on. It throws when the tangent helper does.
        /// </summary>
        public static double GetWireLoopLength(WireLoop wireLoop)
        {
            return CreateWireLoopPath(wireLoop).GetExactLength();
        }

        /// <summary>
        /// Returns an absolute X coordinate, not a distance. It is loopStartPoint.X shifted by half
        /// of (wire diameter + OFFSET_BETWEEN_WIRES): toward -X normally, toward +X when inverted.
        /// For example, X 0, diameter 0.02 and offset 0.01 give -0.015, or 0.015 inverted.
        /// </summary>
        private static double GetHalfDistanceToWireJoinLoopCenter(double wireDiameter, XYZ loopStartPoint, bool isInverted)
        {
            double distanceBetweenRods = 0.5 * (wireDiameter + StrapConstants.OFFSET_BETWEEN_WIRES);
            return isInverted ? loopStartPoint.X + distanceBetweenRods : loopStartPoint.X - distanceBetweenRods;
        }

        /// <summary>
        /// Builds an open sweep path in the XZ plane. It runs down the +X rod to tailStart + h,
        /// then along a line to a tangent point on the circle of radius loopRadius around Center.
        /// An arc through the circle's lowest point leads to the mirrored tangent point, then a
        /// line runs up to tailStart - h. A straight rod goes up from there, and a tail leans
        /// toward -X. Consecutive curves share end points, as CurveLoop.Create needs; the first
        /// start and last end differ, so the loop stays open.
        /// </summary>
        private static CurveLoop CreateWireLoopPath(WireLoop wireLoop)
        {
            XYZ wireLoopStartPoint = wireLoop.Center;
            double wireRadius = 0.5 * wireLoop.WireDiameter;
            // The loop radius is measured to the wire's centerline: the inner loop radius plus
            // half the wire. For example, LoopDiameter 1 and wire diameter 0.1 give 0.55.
            double loopRadius = 0.5 * wireLoop.LoopDiameter + wireRadius;


            // Each rod centerline sits h = wire radius + half the gap from Center's X. The rods'
            // inner faces are then exactly DistanceBetweenParallelWires apart.
            XYZ halfDistanceBetweenRodsVec = new XYZ(wireRadius + 0.5 * wireLoop.DistanceBetweenParallelWires, 0, 0);
            XYZ tailStart = new XYZ(wireLoopStartPoint.X, wireLoopStartPoint.Y, wireLoopStartPoint.Z + wireLoop.DistanceToTail);
            XYZ rightStraightRodEnd = tailStart + halfDistanceBetweenRodsVec;
            XYZ rightStraightRodStart = new XYZ(rightStraightRodEnd.X, rightStraightRodEnd.Y, rightStraightRodEnd.Z + wireLoop.TailStraightPartLength);
            XYZ rightCircleTangentPoint = GetRightCircleTangentPoint(rightStraightRodEnd, wireLoop.Center, loopRadius);
            XYZ circleMiddlePoint = new XYZ(wireLoopStartPoint.X, wireLoopStartPoint.Y, wireLoopStartPoint.Z - loopRadius);
            // The second tangent point is the first one mirrored about Center's X, so the arc is
            // symmetric about the loop's axis.
            XYZ leftCircleTangentPoint = new XYZ(wireLoopStartPoint.X - (rightCircleTangentPoint.X - wireLoopStartPoint.X), rightCircleTangentPoint.Y, rightCircleTangentPoint.Z);
            XYZ leftStraightRodStart = tailStart - halfDistanceBetweenRodsVec;
            XYZ leftStraightLocalRodEnd = new XYZ(leftStraightRodStart.X, leftStraightRodStart.Y, leftStraightRodStart.Z + wireLoop.TailStraightPartLength);
            // The offsets 0.5 and 0.86602540378 form a unit vector. The tail is therefore
            // TailSidePartLength long and rises 60° above horizontal toward -X.
            XYZ leftStraightRod45DegreeTail = new XYZ(leftStraightLocalRodEnd.X - wireLoop.TailSidePartLength * 0.5, leftStraightLocalRodEnd.Y,
                                                            leftStraightLocalRodEnd.Z + wireLoop.TailSidePartLength * 0.86602540378);

            return CurveLoop.Create(new List<Curve>()
      {
        Line.CreateBound(rightStraightRodStart, rightStraightRodEnd),
        Line.CreateBound(rightStraightRodEnd, rightCircleTangentPoint),
        Arc.Create(rightCircleTangentPoint, leftCircleTangentPoint, circleMiddlePoint),
        Line.CreateBound(leftCircleTangentPoint, leftStraightRodStart),
        Line.CreateBound(leftStraightRodStart, leftStraightLocalRodEnd),
        Line.CreateBound(leftStraightLocalRodEnd, leftStraightRod45DegreeTail),
      });
        }

        /// <summary>
        /// Builds the mirror of CreateWireLoopPath. The path starts at the top of the rod on the -X
        /// side and goes round the circle from -X to +X. It climbs the rod at tailStart + h and
        /// ends with a tail leaning toward +X. The tangent helper still gives the +X point, and the
        /// -X one is its mirror.
        /// </summary>
        private static CurveLoop CreateLeftSideWireLoopPath(WireLoop wireLoop)
        {
            XYZ wireLoopStartPoint = wireLoop.Center;
            double wireRadius = 0.5 * wireLoop.WireDiameter;
            double loopRadius = 0.5 * wireLoop.LoopDiameter + wireRadius;


            XYZ halfDistanceBetweenRodsVec = new XYZ(wireRadius + 0.5 * wireLoop.DistanceBetweenParallelWires, 0, 0);
            XYZ tailStart = new XYZ(wireLoopStartPoint.X, wireLoopStartPoint.Y, wireLoopStartPoint.Z + wireLoop.DistanceToTail);
            XYZ leftStraightRodEnd = tailStart + halfDistanceBetweenRodsVec;
            XYZ leftStraightRodStart = new XYZ(leftStraightRodEnd.X, leftStraightRodEnd.Y, leftStraightRodEnd.Z + wireLoop.TailStraightPartLength);
            XYZ leftCircleTangentPoint = GetRightCircleTangentPoint(leftStraightRodEnd, wireLoop.Center, loopRadius);
            XYZ circleMiddlePoint = new XYZ(wireLoopStartPoint.X, wireLoopStartPoint.Y, wireLoopStartPoint.Z - loopRadius);
            XYZ rightCircleTangentPoint = new XYZ(wireLoopStartPoint.X - (leftCircleTangentPoint.X - wireLoopStartPoint.X), leftCircleTangentPoint.Y, leftCircleTangentPoint.Z);
            XYZ rightStraightRodStart = tailStart - halfDistanceBetweenRodsVec;
            XYZ rightStraightLocalRodEnd = new XYZ(rightStraightRodStart.X, rightStraightRodStart.Y, rightStraightRodStart.Z + wireLoop.TailStraightPartLength);
            // The tail starts at the top of the +X rod and uses the same unit vector with its X
            // sign flipped, rising 60° toward +X.
            XYZ leftStraightRod45DegreeTail = new XYZ(leftStraightRodStart.X + wireLoop.TailSidePartLength * 0.5, leftStraightRodStart.Y,
                                                            leftStraightRodStart.Z + wireLoop.TailSidePartLength * 0.86602540378);

            return CurveLoop.Create(new List<Curve>()
      {
                Line.CreateBound(rightStraightLocalRodEnd, rightStraightRodStart),
                Line.CreateBound(rightStraightRodStart, rightCircleTangentPoint),
                Arc.Create(rightCircleTangentPoint, leftCircleTangentPoint, circleMiddlePoint),
                Line.CreateBound(leftCircleTangentPoint, leftStraightRodEnd),
                Line.CreateBound(leftStraightRodEnd, leftStraightRodStart),
                Line.CreateBound(leftStraightRodStart, leftStraightRod45DegreeTail),
      });
        }

        /// <summary>
        /// Makes a sleeve cylinder JOINT_CYLINDER_HEIGHT tall, rising from cylinderStart. Its
        /// radius is the full wireDiameter + OFFSET_BETWEEN_WIRES, twice the sideways shift used
        /// for its center. As an iterator it builds the solid only when enumerated; the caller's
        /// AddRange enumerates it at once.
        /// </summary>
        private static IEnumerable<GeometryObject> CreateWireEndsJoint(XYZ cylinderStart, Transform transform, double wireDiameter)
        {
            double circleRadius = wireDiameter + StrapConstants.OFFSET_BETWEEN_WIRES;
            Solid jointCylinder = GeometryUtils.CreateCylinder(cylinderStart,
                                                XYZ.BasisZ,
                                                StrapConstants.JOINT_CYLINDER_HEIGHT,
                                                circleRadius,
                                                transform
                                               );

            yield return jointCylinder;
        }

        /// <summary>
        /// Moves from outerPoint a distance sqrt(D² - R²) along the unit vector (R/D, 0, -sqrt(1 -
        /// R²/D²)), which points down and toward +X. For example, take outerPoint 5 directly above
        /// the center with radius 3. Then phi is 0.6, z is 0.8 and the step is 4, giving an offset
        /// of (2.4, 0, -3.2): a point 3 from the center. The guard throws when outerPoint is within
        /// radius + E of the center, which also keeps the square root real.
        /// </summary>
        private static XYZ GetRightCircleTangentPoint(XYZ outerPoint, XYZ circleCenter, double circleRadius)
        {
            if (outerPoint.DistanceTo(circleCenter) < circleRadius + GeometryConstants.E)
            {
                throw new System.InvalidOperationException("The outer point is inside the circle.");
            }

            double distance = outerPoint.DistanceTo(circleCenter);

            double phi = circleRadius / distance;

            double z = System.Math.Sqrt(1 - (phi * phi));

            var direction = new XYZ(phi, 0, -z);
            return outerPoint + direction * (distance * z);
        }

        /// <summary>
        /// Without inversion, the top rectangle spans topPoint.X + 0.5t - e to topPoint.X + 0.5t,
        /// reaching out toward -X. Inverted, it spans topPoint.X - 0.5t to topPoint.X - 0.5t + e,
        /// reaching toward +X. For example, t 0.1 and e 1 put the center 0.45 to the -X side, or to
        /// +X when inverted. Z is one thickness below topPoint, so the upward extrusion ends at
        /// topPoint.
        /// </summary>
        private static XYZ GetTopRectCenterPoint(XYZ topPoint, double topExtension, double materialThickness, bool isInverted)
        {
            double outwardOffset = 0.5 * materialThickness - 0.5 * topExtension;
            return new XYZ(topPoint.X + (isInverted ? -outwardOffset : outwardOffset), topPoint.Y, topPoint.Z - materialThickness);
        }
    }
}
