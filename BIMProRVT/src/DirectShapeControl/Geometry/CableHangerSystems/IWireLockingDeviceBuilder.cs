/*
 * Builds geometry for the one wire locking device type named by SupportedDeviceType, from that
 * device's dimensions, a start point and a transform.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.Base;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeModel.Enums;

using System.Collections.Generic;

namespace DirectShapeControl.Geometry.CableHangerSystems
{
    public interface IWireLockingDeviceBuilder
    {
        WireLockingDeviceTypes SupportedDeviceType { get; }

        IList<GeometryObject> CreateGeometry
        (
            WireLockingDeviceDimensions deviceDimensions,
            XYZ startPoint,
            Transform transform
        );
    }
}
