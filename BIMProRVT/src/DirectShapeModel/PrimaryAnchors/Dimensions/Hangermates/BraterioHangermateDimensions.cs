using System.ComponentModel.Composition;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using BradeLia.Maths.Units;

namespace DirectShapeModel.PrimaryAnchors.Dimensions.Hangermates
{
    /// <summary>
    /// Abstract class with BraterioHangermate dimensions
    /// </summary>
    public abstract class BraterioHangermateDimensions : PrimaryAnchorDimensionsBase
    {
        #region Dimensions

        #region Calculated
        /// <summary>
        /// Gets the hex height.
        /// </summary>
        public Length HexHeight { get { return HexSize * 0.5; } }

        /// <summary>
        /// Gets the hex coupler height.
        /// </summary>
        public Length HexCouplerHeight { get { return HexHeight / 3d; } }
        #endregion

        #region FromCatalog
        /// <summary>
        /// Gets or sets the hex size.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("HexSize")]
        public Length HexSize { get; set; }

        /// <summary>
        /// Gets or sets the screw size.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ScrewSize")]
        public Length ScrewSize { get; set; }

        /// <summary>
        /// Gets or sets the screw length.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ScrewLength")]
        public Length ScrewLength { get; set; }

        /// <summary>
        /// Gets or sets the socket size.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SocketSize")]
        public Length SocketSize { get; set; }

        /// <summary>
        /// Gets or sets the socket height.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SocketHeight")]
        public Length SocketHeight { get; set; } 
        #endregion

        #endregion

        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            // Both hangermate variants share this initialization, and only the offsets and
            // connector type differ between them.
            var json = GetJsonModel<BraterioHangermateDimensionsJson>(jsonRepresentation);
            base.Initialize(jsonRepresentation);

            HexSize = new Length(json.HexSize, LengthUnits.FractionalFootInches);
            ScrewSize = new Length(json.ScrewSize, LengthUnits.FractionalFootInches);
            ScrewLength = new Length(json.ScrewLength, LengthUnits.FractionalFootInches);
            SocketSize = new Length(json.SocketSize, LengthUnits.FractionalFootInches);
            SocketHeight = new Length(json.SocketHeight, LengthUnits.FractionalFootInches);
            // RodDiameters is set by base.Initialize, so this call follows it.
            SetConnectionSizes(RodDiameters);
        }

        #endregion
    }
}
