/*
 * Builds square lock dimensions from a catalog JSON entry. Initialize deserializes the text into
 * SquareLockDimensionJson and throws InvalidOperationException on a null result. It then copies
 * the name and size range and assigns the L, W and D strings to Length properties. The padded
 * variant inherits Initialize unchanged, so both types read the same JSON shape.
 */
using System;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.CableHangerSystems.JsonModels;
using Newtonsoft.Json;
using DirectShapeModel.Enums;
using Newtonsoft.Json.Linq;
using DirectShapeModel.Catalogs;
using BradeLia.Maths.Units;
using DirectShapeControl.Model.CableHangerSystems;

namespace DirectShapeModel.CableHangerSystems.WireLockingDevices.Dimensions.SquareLocks
{
    internal class SquareLockDimensions : WireLockingDeviceDimensions
    {
        public override WireLockingDeviceTypes WireLockingDeviceType => WireLockingDeviceTypes.SQUARELOCK;

        public Length L { get; set; }
        public Length W { get; set; }
        public Length D { get; set; }

        public override void Initialize(string jsonRepresentation)
        {
            var dims = JsonConvert.DeserializeObject<SquareLockDimensionJson>(jsonRepresentation);

            if (dims == null)
            {
                throw new InvalidOperationException(
                    $"Unable to deserialize catalog entry for Square Lock wire locking device type. Json representation: {jsonRepresentation}"
                );
            }

            Name = dims.Name;
            // The string goes straight into a Length property through a string-to-Length
            // conversion, not an explicit fractional foot-inch parse.
            L = dims.L;
            W = dims.W;
            D = dims.D;
            SizeRange = dims.SizeRange;
        }
    }

    /// <summary>
    /// Differs from its base only in the device type it reports, SQUARELOCKPAD instead of
    /// SQUARELOCK.
    /// </summary>
    internal class SquareLockPaddedDimensions : SquareLockDimensions
    {
        public override WireLockingDeviceTypes WireLockingDeviceType => WireLockingDeviceTypes.SQUARELOCKPAD;
    }
}
