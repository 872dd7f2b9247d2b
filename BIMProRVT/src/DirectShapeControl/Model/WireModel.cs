using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeModel.CableHangerSystems.WireAttachments.Dimensions.WireAttachment;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors.Models;
using DirectShapeModel.SecondaryAnchors;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System.Numerics;

namespace DirectShapeControl.Model
{
    /// <summary>
    /// Wire hanger; changing the length, anchor SKU or secondary anchor type refreshes the anchor
    /// dimensions that depend on them.
    /// </summary>
    public class WireModel : RodModelBase
    {
        private double _wireLength;
        private PrimaryAnchor _primaryAnchor;
        private PrimaryAnchorDimensionsBase _primaryDimensions;
        private WireAttachmentDimensions _secondaryDimensions;

        /// <summary>
        /// Gets the locking device.
        /// </summary>
        /// <value>The locking device.</value>
        [JsonIgnore]
        public virtual string WireLockingDevice => WireLockingDeviceDimensions.WireLockingDeviceType.GetDescription();

        /// <summary>
        /// Gets or sets the top hardware.
        /// </summary>
        /// <value>The name of the top hardware.</value>
        public virtual WireSecondaryAnchorTypes WireSecondaryAnchorType
        {
            // The service holds the value so it can resolve dimensions from it; setting it
            // refreshes the secondary dimensions before notifying.
            get => _secondaryAnchorService.AnchorType;
            set
            {
                _secondaryAnchorService.AnchorType = value;
                UpdateSecondaryAnchorDimension();
                OnPropertyChanged(nameof(WireSecondaryAnchorType));
            }
        }

        /// <summary>
        /// Gets or sets the name of the wire primary anchor SKU.
        /// </summary>
        /// <value>The name of the wire primary anchor SKU.</value>
        public virtual string WirePrimaryAnchorSKU
        {
            get => _primaryAnchorService.SKU;
            set
            {
                // The SKU is set before the refresh because the primary anchor is looked up again
                // from the current length.
                _primaryAnchorService.SKU = value;
                UpdatePrimaryAnchorDimension();
                OnPropertyChanged(nameof(WirePrimaryAnchorSKU));
            }
        }

        /// <summary>
        /// Gets the type of the wire primary anchor.
        /// </summary>
        /// <value>The type of the wire primary anchor.</value>
        [JsonIgnore]
        public virtual PrimaryAnchor PrimaryAnchor
        {
            get => _primaryAnchor;
            set
            {
                _primaryAnchor = value;
                OnPropertyChanged(nameof(PrimaryAnchor));
            }
        }

        /// <summary>
        /// Gets the type of the wire primary anchor.
        /// </summary>
        /// <value>The type of the wire primary anchor.</value>
        [JsonIgnore]
        public virtual RodTopHardware WirePrimaryAnchorType => PrimaryAnchorManager.GetHardwareType(WirePrimaryAnchorSKU);

        /// <summary>
        /// Gets or sets the size of the wire.
        /// </summary>
        /// <value>The size of the wire.</value>
        public virtual string WireSize { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public override double Length
        {
            get => _wireLength;
            set
            {
                // Anchor choice depends on the length, so each change reloads both anchors after
                // notifying about the length.
                _wireLength = value;
                OnPropertyChanged(nameof(Length));
                UpdateAnchorDimensions();
            }
        }

        /// <summary>
        /// Gets or sets the total length.
        /// </summary>
        /// <value>The total length.</value>
        public virtual double TotalLength { get; set; }

        /// <summary>
        /// Gets or sets the diameter.
        /// </summary>
        /// <value>The diameter.</value>
        [JsonIgnore]
        public virtual double Diameter
        {
            // The diameter is not stored; it is looked up from the catalog by WireSize, so it is
            // kept in step with the size name.
            get => CatalogCableHangerSystemExtensions.GetWireDiameterBySizeName(CatalogRegister.Instance, WireSize)[LengthUnits.DecimalFeet];
            set
            {
                // Zero or negative values are ignored and leave WireSize as it is.
                if (value > 0)
                {
                    WireSize = CatalogCableHangerSystemExtensions.GetWireSizeNameForDiameter(CatalogRegister.Instance, value);
                }
            }
        }

        /// <summary>
        /// Gets the radius.
        /// </summary>
        /// <value>The radius.</value>
        [JsonIgnore]
        public virtual double Radius => Diameter * .5;

        /// <summary>
        /// Gets the wire top hardware dimensions.
        /// </summary>
        /// <value>The wire top hardware dimensions.</value>
        [JsonIgnore]
        public virtual WireAttachmentDimensions WireSecondaryAnchorDimensions
        {
            get => _secondaryDimensions;
            set
            {
                _secondaryDimensions = value;
                OnPropertyChanged(nameof(WireSecondaryAnchorDimensions));
            }
        }

        /// <summary>
        /// Gets the wire dimensions.
        /// </summary>
        /// <value>The wire dimensions.</value>
        [JsonIgnore]
        public virtual PrimaryAnchorDimensionsBase WirePrimaryAnchorDimensions
        {
            get => _primaryDimensions;
            set
            {
                _primaryDimensions = value;
                OnPropertyChanged(nameof(WirePrimaryAnchorDimensions));
            }
        }

        /// <summary>
        /// Gets the wire locking device dimensions.
        /// </summary>
        /// <value>The wire locking device dimensions.</value>
        [JsonIgnore]
        public virtual WireLockingDeviceDimensions WireLockingDeviceDimensions => CatalogCableHangerSystemExtensions.GetWireLockingDeviceDimensionsByName(CatalogRegister.Instance, WireLockingDeviceSKU);

        /// <summary>
        /// Gets the type of the wire component.
        /// </summary>
        /// <value>The type of the wire component.</value>
        [JsonIgnore]
        public virtual string WireComponent => WireSecondaryAnchorDimensions?.WireComponent ?? string.Empty;

        /// <summary>
        /// Gets or sets the wire top hardware start.
        /// </summary>
        /// <value>The wire top hardware start.</value>
        public Vector3 WireTopHardwareStart { get; set; }
        /// <summary>
        /// Gets or sets the name pattern.
        /// </summary>
        public override string Name { get; set; } = string.Format(Constants.Wires.NAME_PATTERN, 1);

        /// <summary>
        /// Gets or sets a value indicating whether [are anchors overridden].
        /// </summary>
        /// <value><c>true</c> if [are anchors overridden]; otherwise, <c>false</c>.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? AreAnchorsOverridden { get; set; } = false;

        /// <summary>
        /// Gets or sets the name of the wire locking device.
        /// </summary>
        /// <value>The name of the wire locking device.</value>
        public virtual string WireLockingDeviceSKU { get; set; } = "DTWTOUGHLOCK01";

        /// <summary>
        /// These fields are initialised before any constructor body runs, so the property setters
        /// that use them work during construction.
        /// </summary>
        private SecondaryAnchorService _secondaryAnchorService = new SecondaryAnchorService();
        private PrimaryAnchorService _primaryAnchorService = new PrimaryAnchorService();

        public WireModel() { }

        public WireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment)
            : base(name, length, RodTopHardware.WireAttachment)
        {
            // The SKU and attachment are set after the base constructor has set Length, so their
            // setters resolve dimensions against the final length.
            WireLockingDeviceSKU = wireLockingDevice;
            WirePrimaryAnchorSKU = primaryAnchor;
            WireSecondaryAnchorType = wireAttachment;
            WireSize = wireSize;
        }

        public WireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point) : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment)
        {
            Point = point;
        }

        public WireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, double diameter)
            : base(name, length, RodTopHardware.WireAttachment)
        {
            WireLockingDeviceSKU = wireLockingDevice;
            WirePrimaryAnchorSKU = primaryAnchor;
            WireSecondaryAnchorType = wireAttachment;
            // WireSize is set before Diameter, so a positive diameter overrides the size name
            // given.
            WireSize = wireSize;
            Diameter = diameter;
        }

        public WireModel(string name, double length, string wireSize, string wireLockingDevice, string primaryAnchor, WireSecondaryAnchorTypes wireAttachment, Vector3 point, double diameter)
            : this(name, length, wireSize, wireLockingDevice, primaryAnchor, wireAttachment, diameter)
        {
            Point = point;
        }

        /// <summary>
        /// Does not chain to the base constructors, so every field must be copied here. Length is
        /// set last so its setter reloads both anchors with all other values in place;
        /// RodTopHardware is not copied.
        /// </summary>
        public WireModel(WireModel wireModel)
        {
            WireLockingDeviceSKU = wireModel.WireLockingDeviceSKU;
            WirePrimaryAnchorSKU = wireModel.WirePrimaryAnchorSKU;
            WireSecondaryAnchorType = wireModel.WireSecondaryAnchorType;
            TotalLength = wireModel.TotalLength;
            WireSize = wireModel.WireSize;
            Diameter = wireModel.Diameter;
            Point = wireModel.Point;
            Name = wireModel.Name;
            Length = wireModel.Length;
            AreAnchorsOverridden = wireModel.AreAnchorsOverridden;
        }

        /// <summary>
        /// Gets the wire top hardware point.
        /// </summary>
        /// <param name="wireStart">The wire start.</param>
        /// <returns>The top hardware point</returns>
        public virtual Point GetWireTopHardwarePoint(Point wireStart)
        {
            // Only Z changes: the locking device to attachment distance plus the default wire loop
            // height is added to the start.
            return new Point(wireStart.X, wireStart.Y,
                             wireStart.Z + GetLockingDeviceToAttachmentDist() +
                             Constants.Geometry.CableStrap.TOTAL_DEFAULT_WIRE_LOOP_HEIGHT);
        }

        /// <summary>
        /// Gets the rod top hardware description.
        /// </summary>
        /// <returns>The rod top hardware description.</returns>
        public override string GetRodTopHardwareDescription() => WireSecondaryAnchorDimensions?.Description ?? string.Empty;

        /// <summary>
        /// Gets the rod top hardware name.
        /// </summary>
        /// <returns>The rod top hardware name.</returns>
        public override string GetRodTopHardwareName() => WireSecondaryAnchorDimensions?.Name ?? string.Empty;

        /// <summary>
        /// Gets the distance from locking device to attachment.
        /// </summary>
        /// <returns>The distance.</returns>
        public double GetLockingDeviceToAttachmentDist()
        {
            return GetLockingDeviceToAttachmentDist(Length);
        }

        /// <summary>
        /// Gets the height of the locking device, taking into account the secondary anchor attachment and wire attachment offset caused by the female connector.
        /// </summary>
        /// <returns>The locking device height.</returns>
        public double GetLockingDeviceHeight()
        {
            // The height starts from the default loop and adds the touch-point offsets of the
            // anchors present; a missing secondary anchor adds nothing.
            var totalHeight = Constants.Geometry.CableStrap.TOTAL_DEFAULT_WIRE_LOOP_HEIGHT;
            var secondaryAnchorZOffset = WireSecondaryAnchorDimensions?.GetWireTouchPointZOffset() ?? 0;
            var primaryAnchorZOffset = 0d;

            if (WirePrimaryAnchorDimensions != null)
            {
                // The primary offset counts only with no secondary anchor or a male connector;
                // with a male connector the secondary delta offset is passed in, and other
                // connector types add no primary offset.
                if (WireSecondaryAnchorDimensions == null)
                {
                    primaryAnchorZOffset = WirePrimaryAnchorDimensions.GetWireTouchPointZOffset();

                } else if (WireSecondaryAnchorDimensions?.ConnectorType == BoltConnectorType.Male)
                {
                    primaryAnchorZOffset = WirePrimaryAnchorDimensions.GetWireTouchPointZOffset(WireSecondaryAnchorDimensions.DeltaOffset);
                }
            }

            return totalHeight + secondaryAnchorZOffset + primaryAnchorZOffset;
        }

        /// <summary>
        /// Gets the distance from locking device to attachment.
        /// </summary>
        /// <param name="distance">The distance.</param>
        /// <returns>The distance.</returns>
        public double GetLockingDeviceToAttachmentDist(double distance)
        {
            // Can be negative when the distance is shorter than the locking device height.
            return distance - GetLockingDeviceHeight();
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Clone of the actual WireModel.</returns>
        public virtual WireModel Clone()
        {
            return new WireModel(this);
        }

        /// <summary>
        /// Updates the anchor dimensions.
        /// </summary>
        private void UpdateAnchorDimensions()
        {
            // The primary update runs first, so the secondary dimensions are resolved from the
            // primary dimensions for the new length.
            UpdatePrimaryAnchorDimension();
            UpdateSecondaryAnchorDimension();
        }

        /// <summary>
        /// Updates the secondary anchor dimension.
        /// </summary>
        private void UpdateSecondaryAnchorDimension()
        {
            WireSecondaryAnchorDimensions = this._secondaryAnchorService.GetAnchorDimension(this.Length, WirePrimaryAnchorDimensions);
        }

        /// <summary>
        /// Updates the primary anchor and its dimension.
        /// </summary>
        private void UpdatePrimaryAnchorDimension()
        {
            // A null anchor also clears its dimensions.
            this.PrimaryAnchor = this._primaryAnchorService.GetAnchor(this.Length);
            this.WirePrimaryAnchorDimensions = this.PrimaryAnchor?.DimensionBase;
        }
    }
}
