using System;
using System.ComponentModel.Composition;
using DirectShapeModel.Anchors;
using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using DirectShapeControl.Model.CableHangerSystems;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeModel.PrimaryAnchors.Dimensions
{
    /// <summary>
    /// Stick-E pin assembly (with 90 degree clip) catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    public class StickPin90ClipAssemblyDimensions : PrimaryAnchorDimensionsBase, IWireLengthDependentAnchor
    {
        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override BoltConnectorType ConnectorType
        {
            get { return BoltConnectorType.None; }
        }

        /// <inheritdoc />
        public override double AvaliableInsert
        {
            get { return 0; }
        }

        /// <inheritdoc />
        public override double ZOffset
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// Gets or sets the drop length.
        /// <remarks>Not considered for visualization but considered in the real-world scenario when hanging this catalog piece and installing between Primary and Secondary anchors.</remarks>
        /// </summary>
        public Length DropLength { get; set; }
        /// <summary>
        /// Gets the visual name of the item.
        /// </summary>
        public override string VisualName => RodTopHardware.StickE.GetDescription();

        /// <summary>
        /// Gets the CHS <see cref="LClipDimensions"/>.
        /// </summary>
        private LClipDimensions LClipDimensions => CatalogRegister.Instance.GetLClipDimensions();

        #endregion

        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // The touch point is the same clip-hole height formula as the powder pin: the height
            // minus half of (height minus thickness), plus half the hole diameter.
            return LClipDimensions.Height.Value - ((LClipDimensions.Height.Value - LClipDimensions.MaterialThickness.Value) * 0.5 - LClipDimensions.SideHoleDiameter.Value * 0.5);
        }

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            // This class bypasses base.Initialize, so the fields the base would normally fill stay
            // unset unless they are assigned here.
            var json = JsonConvert.DeserializeObject<StickPin90DegAssemblyDimensionJson>(jsonRepresentation);

            // A null result aborts with the original JSON text included in the message.
            if (json == null)
            {
                throw new InvalidOperationException($@"Unable to deserialize catalog entry for Stick-E Pin 90 degrees Clip Assembly wire attachment type. Json representation: {jsonRepresentation}");
            }

            Name = json.CatalogNumber;
            Description = json.Description;
            // No pin length is read for this assembly, and there are no rods and no secondary
            // anchor.
            SupportedWireSizeRange = json.SupportedWireSizeRange;
            RequireSecondary = false;
            RodsSupported = false;
            DropLength = new Length(json.DropLength, LengthUnits.FractionalFootInches);
        }

        #endregion
    }
}
