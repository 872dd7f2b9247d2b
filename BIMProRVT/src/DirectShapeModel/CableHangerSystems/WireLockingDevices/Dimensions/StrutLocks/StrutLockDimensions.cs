using System;
using System.Linq;
using DirectShapeModel.CableHangerSystems.Dimensions;
using BradeLia.Maths.Units;
using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.JsonModels;
using Newtonsoft.Json;
using DirectShapeModel.Enums;
using Newtonsoft.Json.Linq;
using DirectShapeControl.Model.CableHangerSystems;

namespace DirectShapeModel.CableHangerSystems.WireLockingDevices.Dimensions.StrutLocks
{
    /// <summary>
    /// Represents the physical dimensions and properties of a StrutLock component used in cable hanger systems.
    /// </summary>
    /// <remarks>This class encapsulates the dimensional specifications of a StrutLock, including thread size, 
    /// length, hex body size, and overall device length, along with its associated size range. It inherits from the <see
    /// cref="WireLockingDeviceDimensions"/> base class and is specifically configured for StrutLock devices.</remarks>
    internal class StrutLockDimensions : WireLockingDeviceDimensions
    {
        /// <summary>
        /// All four lengths come from the catalog strings in fractional feet-and-inches form.
        /// </summary>
        public Length ThreadSize { get; set; }

        public Length ThreadLength { get; set; }

        public Length BodyHexSize { get; set; }

        public Length DeviceLength { get; set; }

        // ovverriden properties
        public override WireLockingDeviceTypes WireLockingDeviceType => WireLockingDeviceTypes.STRUTLOCK;

        /// <summary>
        /// Name, the four lengths and SizeRange are filled in. Description is not set from this
        /// JSON.
        /// </summary>
        public override void Initialize(string jsonRepresentation)
        {
            // A JSON "null" input yields null and throws below. Missing fields reach the Length
            // parser as null.
            var dims = JsonConvert.DeserializeObject<StrutLockDimensionJson>(jsonRepresentation);

            if (dims == null)
            {
                throw new InvalidOperationException(
                    $"Unable to deserialize catalog entry for Strut Lock wire locking device type. Json representation: {jsonRepresentation}"
                );
            }

            Name = dims.Name;
            // ThreadSize is stored as a Length even though it comes from a thread-size string in
            // the catalog.
            ThreadSize = new Length(dims.ThreadSize, LengthUnits.FractionalFootInches);
            ThreadLength = new Length(dims.ThreadLength, LengthUnits.FractionalFootInches);
            BodyHexSize = new Length(dims.BodyHexSize, LengthUnits.FractionalFootInches);
            DeviceLength = new Length(dims.DeviceLength, LengthUnits.FractionalFootInches);
            SizeRange = dims.SizeRange;
        }
    }
}
