/*
 * Computes where each cable hanger wire meets its attachment and writes the results back into the
 * hanger settings. RefreshAttachmentProperties takes the lowest point of each wire, found by
 * GetDirectShapeWires and GetWireCenter around the origin geometry center. It moves each point
 * into Revit coordinates and asks the configured attachment for the point above it. From that it
 * sets each wire's length, total length and top point, then copies the point into the field point
 * with the same index.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Model;
using DirectShapeControl.Utils;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

namespace DirectShapeControl.Geometry.Hangers
{
    public abstract class CableHangerBuilder : MonoHangerBuilder
    {
        /// <summary>
        /// Created with false; GlobalHangerSettings calls GetSettings through it on every access,
        /// once per wire in the refresh loop.
        /// </summary>
        private readonly GlobalHangerSettingStoringUtils _globalHangerSettings = new GlobalHangerSettingStoringUtils(false);

        private GlobalHangerSettings GlobalHangerSettings => _globalHangerSettings.GetSettings();

        public abstract CableHangerSettings Properties { get; }

        public abstract CableHanger Hanger { get; }

        /// <summary>
        /// Resolved again on each access from the rod attachment type and the unique id it is
        /// attached to.
        /// </summary>
        private IAttachable Attach => Attachable.GetAttach(Properties.RodAttachmentSettings.Type, Properties.RodAttachmentSettings.AttachedToUniqueId);

        private XYZ ZeroGeometryCenter => GetGeometryCenterByCenter(XYZ.Zero);

        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            var directShapeWires = GetDirectShapeWires(ZeroGeometryCenter);

            directShapeWires.ForEach((lowestWirePoint, index) =>
            {
                var wirePointInRvtCoords = transform.OfPoint(lowestWirePoint);
                // The points came from the same TrapezeWireModels sequence in the same order, so
                // the index pairs each point with its wire.
                var wire = Properties.TrapezeWireModels.ElementAt(index);

                if (wire == null)
                {
                    return;
                }

                var deckOffset = GlobalHangerSettings.AnchorDeckOffsetSettings.DeckOffset;
                var attachPos = Attach.GetAttachPosition(wirePointInRvtCoords, doc, null);
                var attachPosInRvtCoord = attachPos.Item1;
                var attachedTo = attachPos.Item2;
                // The deck offset is added only when the attachment element's category is Floors;
                // for any other element, or none, it is zero.
                var deckHeight = isFloor(attachedTo) ? deckOffset : 0;

                // Length is the vertical gap up to the attachment plus any deck offset, or 1 when
                // no attachment point is found. Example: wire Z 10 and attachment Z 15 on a floor
                // with deck offset 0.25 give 5.25.
                wire.Length = attachPosInRvtCoord != null ? attachPosInRvtCoord.Z + deckHeight - wirePointInRvtCoords.Z : 1;
                var hangerPointOffset = wire.WireSecondaryAnchorDimensions?.GetHangerPointOffset() ?? XYZ.Zero;

                // Each wire's total length is set from its own locking-device distance and loop
                // diameter.
                wire.TotalLength = Hanger.GetHangerBodyLength() + wire.GetLockingDeviceToAttachmentDist() + WireGeometryUtils.GetWireLoopLength(WireLoop.CreateDefaultWireJoinLoop(wire.Diameter));
                
                var wirePointAtAttachment = new XYZ(wirePointInRvtCoords.X, wirePointInRvtCoords.Y, wirePointInRvtCoords.Z + wire.Length);
                var wirePointTruePositionVrs = wirePointAtAttachment + hangerPointOffset;
                // The point is already in Revit coordinates, so wire.Point holds it as is.
                wire.Point = wirePointTruePositionVrs.AsVector3(9);
                RefreshFieldPointsAttachment(wire, index);
            });
        }

        /// <summary>
        /// Each wire's lowest point lies along -X from the center and drops below it by its
        /// OffsetBot plus half the MEP height.
        /// </summary>
        protected List<XYZ> GetDirectShapeWires(XYZ center)
        {
            var wireDiam = Properties.LeftWire.Diameter;

            return Properties.TrapezeWireModels.Select(wire =>
                GetWireCenter(center, -XYZ.BasisX, wire.Shift, wire.OffsetBot + Properties.MepHeight * .5)).ToList();
        }

        protected int GetInvertionCoefficient(bool isInverted)
        {
            return isInverted ? -1 : 1;
        }

        private XYZ GetWireCenter(XYZ center, XYZ trapezeDirection, double shift, double trapezedRodOffsetBot)
        {
            // A zero shift is kept, and any other shift is reduced by the left wire's diameter.
            // Example: MepWidth 2, shift 0.5 and diameter 0.1 give a wireShift of 0.4, so the
            // point lies 1 - 0.4 = 0.6 along +X from the center.
            var wireShift = shift == 0 ? shift : shift - Properties.LeftWire.Diameter;


            var mepWidthVector = trapezeDirection.Multiply(Properties.MepWidth * .5);
            var wireShiftVector = trapezeDirection.Multiply(wireShift);
            var wireCenterOffset = new XYZ(0, 0, trapezedRodOffsetBot);

            return center - mepWidthVector + wireShiftVector - wireCenterOffset;
        }

        private void RefreshFieldPointsAttachment(WireModel wire, int index)
        {
            // The field point whose Id equals the wire index is created or updated; without a list
            // nothing is synced.
            if (Properties.FieldPoints == null) return;
            var point = Properties.FieldPoints.FirstOrDefault(point => point.Id == index);
            if (point == null)
            {
                Properties.FieldPoints.Add(new FieldPointModel(index, wire.Point));
            }
            else
            {
                point.Point = wire.Point;
            }
        }
    }
}
