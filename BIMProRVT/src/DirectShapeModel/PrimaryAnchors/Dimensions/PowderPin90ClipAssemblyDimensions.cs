using System;
using System.ComponentModel.Composition;
using DirectShapeModel.Anchors;
using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using Newtonsoft.Json;
using BradeLia.Maths.Units;
using DirectShapeControl.Model.CableHangerSystems;
using BradeLia.Net.Extensions.Primitives;

namespace DirectShapeModel.PrimaryAnchors.Dimensions
{
    /// <summary>
    /// Powder pin assembly (with 90 degree clip) catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    public class PowderPin90ClipAssemblyDimensions : PrimaryAnchorDimensionsBase, IWireLengthDependentAnchor
    {
        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override BoltConnectorType ConnectorType
        {
            // No bolt connector is used, because the wire attaches to the clip directly.
            get { return BoltConnectorType.None; }
        }
        /// <summary>
        /// Gets or sets the pin length.
        /// </summary>
        public Length PinLength { get; set; }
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
        /// Gets the visual name of the item.
        /// </summary>
        public override string VisualName => RodTopHardware.PowderPin.GetDescription();

        /// <summary>
        /// Gets or sets the drop length.
        /// <remarks>Not considered for visualization but considered in the real-world scenario when hanging this catalog piece and installing between Primary and Secondary anchors.</remarks>
        /// </summary>
        public Length DropLength { get; set; }

        /// <summary>
        /// Gets the CHS <see cref="LClipDimensions"/>.
        /// </summary>
        private LClipDimensions LClipDimensions => CatalogRegister.Instance.GetLClipDimensions();
        #endregion

        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // The touch point is the clip height minus half the gap between the height and the
            // material thickness, plus the side hole radius. For example, height 1, thickness 0.1
            // and hole 0.2 give 1 - (0.45 - 0.1) = 0.65.
            return LClipDimensions.Height.Value - ((LClipDimensions.Height.Value - LClipDimensions.MaterialThickness.Value) * 0.5 - LClipDimensions.SideHoleDiameter.Value * 0.5);
        }

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            // This entry is parsed directly instead of through base.Initialize, so only the fields
            // assigned below are set.
            var json = JsonConvert.DeserializeObject<PowderPin90DegAssemblyDimensionJson>(jsonRepresentation);

            // A null result, for example from empty JSON, is reported with the raw text to make
            // the bad entry easy to find.
            if (json == null)
            {
                throw new InvalidOperationException($@"Unable to deserialize catalog entry for Powder Pin 90 degrees Clip Assembly wire attachment type. Json representation: {jsonRepresentation}");
            }

            Name = json.CatalogNumber;
            Description = json.Description;
            PinLength = new Length(json.PinLength, LengthUnits.FractionalFootInches);
            SupportedWireSizeRange = json.SupportedWireSizeRange;
            // The assembly stands alone and supports no rods, so a wire needs no secondary anchor.
            RequireSecondary = false;
            RodsSupported = false;
            // DropLength is stored but never enters ZOffset or the touch point.
            DropLength = new Length(json.DropLength, LengthUnits.FractionalFootInches);
        }

        #endregion
    }
}
