/*
 * Builds the geometry of a cable strap hanger and keeps its settings in step with the MEP element
 * it snaps to and the surface its wire attaches to. Assigning Settings wraps them in a new
 * DefaultCableStrapHanger and clears the snapped element, so the body geometry always comes from
 * that hanger object. RefreshSnappingProperties picks the nearest element and writes its outer
 * width into MepSize. RefreshAttachmentProperties then uses MepSize to place the wire end, work
 * out wire and trapeze wire lengths, and store the wire point and first field point. BuildGeometry
 * joins the hanger body to the wire running from the locking device up to the top hardware point.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using Galrinix.Revit;
using DirectShapeControl.Geometry.Hangers.CableStrapHangers.Hangers;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BradeLia.Maths;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Hangers.Settings;
using static DirectShapeControl.Static.Constants;
using BradeLia.Revit.VectorMath;
using System.Numerics;
using DirectShapeModel.Catalogs;

namespace DirectShapeControl.Geometry.Hangers.CableStrapHangers.Builder
{
    /// <summary>
    /// Exported through MEF under the HangerBuilder contract, so it is found by composition rather
    /// than constructed directly.
    /// </summary>
    [Export(typeof(HangerBuilder))]
    public class CableStrapHangerBuilder : MonoHangerBuilder
    {
        private CableStrapHanger _hanger;
        public override HangerTypes HangerShape { get { return HangerTypes.CABLE_STRAP; } }
        /// <summary>
        /// Setting replaces the whole hanger object and drops the snapped element, so snapping has
        /// to be refreshed after new settings are applied. A value that is not
        /// CableStrapHangerSettings leaves the new hanger's Properties null.
        /// </summary>
        public override HangerSettings Settings { get { return _hanger.Properties; } set { _hanger = new DefaultCableStrapHanger { Properties = value as CableStrapHangerSettings }; snappedMep = null; } }
        public CableStrapHangerSettings Properties { get { return Settings as CableStrapHangerSettings; } }
        public WireModel Wire { get { return _hanger.Properties.Wire; } }

        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            // The body and the vertical wire part are placed from the adjusted geometry centre,
            // while the locking device point below is taken from the raw center passed in.
            var geometryCenter = GetGeometryCenterByCenter(center);
            //create body
            var result = new List<GeometryObject>(_hanger.CreateHangerBodyGeometry(geometryCenter, transform));
            //create wire
            var wireLockingDevicePoint = GetWireLockingDeviceStart(center);
            // The vertical wire starts on top of the locking device: the MepRadius plus the
            // tough-lock offset above the centre, raised by the catalog tough-lock height.
            var verticalPartOfWireStart = GetVerticalWirePartStart(geometryCenter);
            // The end point is computed by the wire model in the maths library's point type, so it
            // is converted there and back.
            var verticalPartOfWireEnd = Wire.GetWireTopHardwarePoint(verticalPartOfWireStart.AsPoint()).AsXYZ();
            var wireGeometry = WireGeometryUtils.CreateWireGeometry(Wire, verticalPartOfWireStart, verticalPartOfWireEnd, wireLockingDevicePoint, transform, Document);
            result.AddRange(wireGeometry);
            return result;
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);
            if (galrinix.Any())
            {
                // The nearest element is chosen by its location curve, with the link transform
                // from the settings taken into account for linked models.
                snappedMep = HangerAlignUtils.GetNearestByLocationCurve(galrinix, origin, HangerAlignUtils.GetRevitLinkTransform(Settings, Document));
            }
            else
            {
                snappedMep = null;
            }

            if (snappedMep is not null)
            {
                // MepSize becomes the outer width, and insulation counts only when
                // IncludeInsulation is true; a null flag is treated as false.
                Properties.MepSize = snappedMep.GetOuterMepSize(Properties.IncludeInsulation ?? false).Width;
            }
        }

        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            // The bottom of the strap loop in local space: the geometry centre at the origin
            // lowered by half MepSize.
            var verticalPartOfWireEnd = GetGeometryCenterByCenter(XYZ.Zero) - XYZ.BasisZ * Properties.MepSize * 0.5;
            var verticalPartOfWireEndInHangerSpace = transform.OfPoint(verticalPartOfWireEnd);
            var attachment = Attachable.GetAttach(Properties.RodAttachmentSettings.Type, Properties.RodAttachmentSettings.AttachedToUniqueId);
            var anchorDeckOffsetSettings = new GlobalHangerSettingStoringUtils().GetSettings().AnchorDeckOffsetSettings;

            (var attachmentPoint, var element) = attachment.GetAttachPosition(verticalPartOfWireEndInHangerSpace, doc);
            // The anchor deck offset is added only when the element hit is a floor; otherwise the
            // wire ends exactly at the attach point.
            var offset = isFloor(element) ? anchorDeckOffsetSettings.DeckOffset : 0;

            var wireToughLockHeight = CatalogRegister.Instance.GetToughLockHeightBySku(Properties.Wire.WireLockingDeviceSKU);
            // World Z of the top of the locking device: the loop bottom, plus MepSize, plus the
            // tough-lock vertical offset, plus the catalog height for the wire's locking device
            // SKU.
            var wireToughLockPointZ = verticalPartOfWireEndInHangerSpace.Z + Properties.MepSize + DirectShapeControl.Static.Constants.Geometry.CableStrap.TOUGHLOCK_VERTICAL_OFFSET + wireToughLockHeight;

            // Length spans from the lock top up to the attach point. For example, attach Z 10,
            // deck offset 0.5 and lock top 4 give 6.5. Without an attach point, the length falls
            // back to 1.
            Properties.Wire.Length = attachmentPoint is not null ? attachmentPoint.Z + offset - wireToughLockPointZ : 1;

            var wireRodSecondaryAnchorOffset = Wire.WireSecondaryAnchorDimensions?.GetHangerPointOffset() ?? XYZ.Zero;
            // The local Z adds the lock's height above the loop bottom (world difference) and the
            // wire length to the local loop bottom Z, so the end lies straight above the loop in
            // hanger space.
            var wireEnd = new XYZ(verticalPartOfWireEnd.X, verticalPartOfWireEnd.Y, wireToughLockPointZ - verticalPartOfWireEndInHangerSpace.Z + verticalPartOfWireEnd.Z + Properties.Wire.Length);

            var joinLoop = WireLoop.CreateDefaultWireJoinLoop(Properties.Wire.Diameter);

            foreach (var trapezeWire in Properties.TrapezeWireModels)
            {
                // Every trapeze wire gets the same total: the strap loop length, plus the locking
                // device to attachment distance, plus one default join loop sized by the wire
                // diameter.
                trapezeWire.TotalLength = _hanger.GetHangerBodyLength() + Properties.Wire.GetLockingDeviceToAttachmentDist() + WireGeometryUtils.GetWireLoopLength(joinLoop);
            }

            // The secondary anchor offset, or zero when there are no anchor dimensions, is applied
            // in local space before the point is moved to world space.
            var wirePoint = transform.OfPoint(wireEnd + wireRodSecondaryAnchorOffset).AsVector3();
            Properties.Wire.Point = wirePoint;

            // A null FieldPoints list is left alone. An empty one gets a new point with index 0,
            // and otherwise only the first point is moved.
            if (Properties.FieldPoints is not null)
            {
                var fieldPoint = Properties.FieldPoints.FirstOrDefault();

                if (fieldPoint is null)
                {
                    Properties.FieldPoints.Add(new FieldPointModel(0, wirePoint));
                }
                else
                {
                    fieldPoint.Point = wirePoint;
                }
            }
        }

        /// <summary>
        /// Raises the locking device start by the catalog tough-lock height, so the vertical wire
        /// begins at the device's top.
        /// </summary>
        protected XYZ GetVerticalWirePartStart(XYZ center)
        {
            var wireToughLockHeight = CatalogRegister.Instance.GetToughLockHeightBySku(Wire.WireLockingDeviceSKU);

            var basePoint = GetWireLockingDeviceStart(center);

            return new XYZ(basePoint.X, basePoint.Y, basePoint.Z + wireToughLockHeight);
        }

        /// <summary>
        /// The device sits MepRadius plus the fixed tough-lock offset above the given centre, with
        /// X and Y unchanged.
        /// </summary>
        private XYZ GetWireLockingDeviceStart(XYZ center)
        {
            var wireLockingDevicePointZ = Properties.MepRadius + DirectShapeControl.Static.Constants.Geometry.CableStrap.TOUGHLOCK_VERTICAL_OFFSET;

            return new XYZ(center.X, center.Y, center.Z + wireLockingDevicePointZ);
        }
    }
}
