/*
 * Builds the solid for a TOUGHLOCK wire locking device. A MEF export makes it available as an
 * IWireLockingDeviceBuilder, and CreateGeometry checks the dimensions before extruding a single
 * rectangular block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.CableHangerSystems;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Model.CableHangerSystems
{
    [Export(typeof(IWireLockingDeviceBuilder))]
    class ToughLockBuilder : IWireLockingDeviceBuilder
    {
        public WireLockingDeviceTypes SupportedDeviceType => WireLockingDeviceTypes.TOUGHLOCK;

        public IList<GeometryObject> CreateGeometry(WireLockingDeviceDimensions deviceDimensions, XYZ startPoint,
            Transform transform)
        {
            // Both the type tag and the runtime class must match. A TOUGHLOCK tag on an object
            // that is not ToughLockDimensions still throws.
            if (deviceDimensions.WireLockingDeviceType != SupportedDeviceType ||
                !(deviceDimensions is ToughLockDimensions dimensions))
                throw new InvalidOperationException(String.Format(
                    "This builder does not support wire locking devices of type {0}.",
                    deviceDimensions.WireLockingDeviceType));

            var toughLock = GeometryUtils.CreateRectangularExtrude(startPoint, XYZ.BasisX, XYZ.BasisY,
                dimensions.Width.Value, dimensions.Depth.Value,
                dimensions.Height.Value, transform);

            // The list always holds exactly one solid.
            return new List<GeometryObject>() { toughLock };
        }
    }
}
