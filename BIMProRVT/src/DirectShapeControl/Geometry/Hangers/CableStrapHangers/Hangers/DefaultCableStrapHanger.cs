/*
 * Default cable strap shape: its body is a single wire loop around the MEP element. The loop is
 * built by WireGeometryUtils from a WireLoop whose sizes come from the settings, the catalog
 * tough-lock height and fixed cable strap constants.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using static DirectShapeControl.Static.Constants;
using System.Collections.Generic;
using DirectShapeModel.Catalogs;
using DirectShapeControl.Model.CableHangerSystems;

namespace DirectShapeControl.Geometry.Hangers.CableStrapHangers.Hangers
{
    public class DefaultCableStrapHanger : CableStrapHanger
    {
        public override CableStrapHangerTypes Type { get { return CableStrapHangerTypes.DEFAULT; } }

        /// <summary>
        /// The loop is built at the origin only for measuring. Each access creates a new WireLoop
        /// and repeats the catalog lookup.
        /// </summary>
        private WireLoop WireLoop { get { return GetWireLoop(XYZ.Zero); } }

        public override IList<GeometryObject> CreateHangerBodyGeometry(XYZ center, Transform transform)
        {
            return new List<GeometryObject>() { CreateMepLoopGeometry(center, transform) };
        }

        /// <summary>
        /// The builder adds this length into each trapeze wire's TotalLength.
        /// </summary>
        public override double GetHangerBodyLength()
        {
            return WireGeometryUtils.GetWireLoopLength(WireLoop);
        }

        private GeometryObject CreateMepLoopGeometry(XYZ center, Transform transform)
        {
            return WireGeometryUtils.CreateWireLoopGeometry(GetWireLoop(center), transform);
        }

        private WireLoop GetWireLoop(XYZ center)
        {
            var wireToughLockHeight = CatalogRegister.Instance.GetToughLockHeightBySku(Properties.Wire.WireLockingDeviceSKU);

            // The loop bottom sits half MepSize plus the tough-lock vertical offset from the
            // centre, matching where the builder places the locking device.
            var loopBottomPointZ = Properties.MepSize * 0.5 + DirectShapeControl.Static.Constants.Geometry.CableStrap.TOUGHLOCK_VERTICAL_OFFSET;

            // The constructor takes the loop height from MepSize, the wire thickness, the
            // tough-lock height, the tail side part length and the gap between the two wire runs.
            return new WireLoop(center, Properties.MepSize, loopBottomPointZ, Properties.Wire.Diameter, wireToughLockHeight, 
                DirectShapeControl.Static.Constants.Geometry.CableStrap.TAIL_SIDE_PART_LENGTH, DirectShapeControl.Static.Constants.Geometry.CableStrap.OFFSET_BETWEEN_WIRES);
        }
    }
}
