#nullable enable
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using System;

namespace DirectShapeControl.Model.CableHangerSystems
{
    /// <summary>
    /// Abstract class representing dimensions for a wire locking device.
    /// </summary>
    public abstract class WireLockingDeviceDimensions : CableHangerSystemElementDimensions
    {
        /// <summary>
        /// Type of the wire locking device. Use <see cref="WireLockingDeviceTypes"/> enum for setting the value.
        /// </summary>
        public abstract WireLockingDeviceTypes WireLockingDeviceType { get; }

        /// <summary>
        /// Protected empty contructor for inheritance
        /// </summary>
        protected WireLockingDeviceDimensions() : base() { }
    }
}
