using System.ComponentModel.Composition;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using Newtonsoft.Json;
using BradeLia.Maths.Units;

namespace DirectShapeModel.PrimaryAnchors.Dimensions
{
    /// <summary>
    /// Braterio Deck Insert catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    class BraterioDeckInsertDimensions : PrimaryAnchorDimensionsBase
    {
        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override BoltConnectorType ConnectorType
        {
            get { return BoltConnectorType.Male; }
        }

        /// <inheritdoc />
        public override double AvaliableInsert
        {
            // The whole bolt length is reported as available insert for this male connector.
            get { return BoltLength.Value; }
        }

        /// <inheritdoc />
        public override double ZOffset
        {
            // The offset is the bolt length left below the insert plate after subtracting the
            // embedded depth and plate thickness. For example, a 4 inch bolt with 2 1/2 inch
            // effective depth and a 1/4 inch plate gives 4 - 2.75 = 1.25 inches.
            get { return (BoltLength - (EffectiveDepth + InsertPlateThickness)).Value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the bolt diameter.
        /// </summary>
        [JsonProperty("BoltDiameter")]
        public Length BoltDiameter { get; set; }

        /// <summary>
        /// Gets or sets the bolt length.
        /// </summary>
        [JsonProperty("BoltLength")]
        public Length BoltLength { get; set; }

        /// <summary>
        /// Gets or sets the insert plate thickness.
        /// </summary>
        [JsonProperty("InsertPlateThickness")]
        public Length InsertPlateThickness { get; set; }

        /// <summary>
        /// Gets or sets the insert plate length.
        /// </summary>
        [JsonProperty("InsertPlateLength")]
        public Length InsertPlateLength { get; set; }

        /// <summary>
        /// Gets or sets the insert plate width.
        /// </summary>
        [JsonProperty("InsertPlateWidth")]
        public Length InsertPlateWidth { get; set; }

        /// <summary>
        /// Gets or sets the effective depth.
        /// </summary>
        [JsonProperty("EffectiveDepth")]
        public Length EffectiveDepth { get; set; }
        #endregion

        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // The wire touches at the bolt tip, so the secondary anchor length has no effect here.
            return ZOffset;
        }

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            var json = GetJsonModel<BraterioDeckInsertDimensionsJson>(jsonRepresentation);
            base.Initialize(jsonRepresentation);

            BoltDiameter = new Length(json.BoltDiameter, LengthUnits.FractionalFootInches);
            BoltLength = new Length(json.BoltLength, LengthUnits.FractionalFootInches);
            InsertPlateThickness = new Length(json.InsertPlateThickness, LengthUnits.FractionalFootInches);
            InsertPlateLength = new Length(json.InsertPlateLength, LengthUnits.FractionalFootInches);
            InsertPlateWidth = new Length(json.InsertPlateWidth, LengthUnits.FractionalFootInches);
            EffectiveDepth = new Length(json.EffectiveDepth, LengthUnits.FractionalFootInches);
            // Only a male connection is allowed, set explicitly after base initialization so it
            // overrides whatever the base assigned.
            SupportedConnectionTypes = new[] { BoltConnectorType.Male };
            // Connection sizes come from the bolt diameter, not from the catalog rod diameter
            // list.
            SetConnectionSizes(BoltDiameter);
        }
        #endregion
    }
}
