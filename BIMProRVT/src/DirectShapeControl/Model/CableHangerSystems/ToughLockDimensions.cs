/*
 * Catalog entry for a TOUGHLOCK wire locking device, filled from a JSON record by Initialize
 * rather than by a public constructor.
 */
#nullable enable
using DirectShapeModel.CableHangerSystems.JsonModels;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System;

namespace DirectShapeControl.Model.CableHangerSystems
{
    /// <summary>
    /// Dimensions for Tough Lock wire locking device type
    /// </summary>
    internal class ToughLockDimensions : WireLockingDeviceDimensions
    {
        /// <summary>
        /// Height, width and depth are read from JSON as fractional foot-inch lengths.
        /// </summary>
        public Length Height { get; set; }
        public Length Width { get; set; }
        public Length Depth { get; set; }

        public override WireLockingDeviceTypes WireLockingDeviceType => WireLockingDeviceTypes.TOUGHLOCK;

        /// <summary>
        /// The constructor is private, so other classes cannot create instances with new; all state
        /// comes from Initialize.
        /// </summary>
        private ToughLockDimensions() : base() { }

        /// <summary>
        /// Deserializes the record and throws InvalidOperationException, including the raw JSON,
        /// when deserialization yields null. It then copies the SKU into Name, along with the size
        /// range used for wire-size matching.
        /// </summary>
        public override void Initialize(string jsonRepresentation)
        {
            var json = JsonConvert.DeserializeObject<ToughLockDimensionJson>(jsonRepresentation);
            if (json == null)
            {
                throw new InvalidOperationException($"Unable to deserialize catalog entry for Tough Lock wire locking device type. Json representation: {jsonRepresentation}");
            }
            Name = json.SKU;
            Description = json.Description;
            Height = new Length(json.Height, LengthUnits.FractionalFootInches);
            Width = new Length(json.Width, LengthUnits.FractionalFootInches);
            Depth = new Length(json.Depth, LengthUnits.FractionalFootInches);
            SizeRange = json.SizeRange;
        }
    }
}
