/*
 * Reads Bang It strap dimensions from a catalog JSON string into Length values and derives
 * vertical offsets from them. Initialize fills the four height properties. ZOffset sums those
 * heights, and GetWireTouchPointZOffset builds on ZOffset, so both give meaningful results only
 * once the heights are set. The class is exported for composition under
 * PrimaryAnchorDimensionsBase.
 */
using System.ComponentModel.Composition;
using System.Linq;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using BradeLia.Maths.Units;

namespace DirectShapeModel.PrimaryAnchors.Dimensions
{
    /// <summary>
    /// Braterio Bang It Strap catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    public class BraterioBangItDimensions : PrimaryAnchorDimensionsBase
    {
        #region Overrides of PrimaryAnchorCatalogDimensionsBase

        /// <inheritdoc />
        public override double AvaliableInsert
        {
            // No insert allowance is reported for this strap, whatever its heights.
            get { return 0.0; }
        }

        /// <inheritdoc />
        public override double ZOffset
        {
            // Stacks all four heights, e.g. base 1", body 2" and two 1/4" headers give 3 1/2",
            // returned in Length's Value unit.
            get { return (BaseHeight + BodyHeight + BodyHeader1Height + BodyHeader2Height).Value; }
        }

        /// <inheritdoc />
        public override BoltConnectorType ConnectorType
        {
            get { return BoltConnectorType.Female; }
        }

        /// <summary>
        /// Gets or sets the base height.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("BaseHeight")]
        public Length BaseHeight { get; set; }

        /// <summary>
        /// Gets or sets the full body height.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("BodyHeight")]
        public Length BodyHeight { get; set; }

        /// <summary>
        /// Gets or sets the body header 1 height.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("BodyHeader1Height")]
        public Length BodyHeader1Height { get; set; }

        /// <summary>
        /// Gets or sets the body header 2 height.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("BodyHeader2Height")]
        public Length BodyHeader2Height { get; set; }

        #endregion

        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // The secondary anchor length is subtracted directly from ZOffset, so it must be in
            // the same unit as Length.Value, e.g. 3.5 - 1.0 gives 2.5.
            return (ZOffset - secondaryAnchorLength);
        }

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            // The typed model is read before base.Initialize, which receives the same string.
            var json = GetJsonModel<BraterioBangItDimensionsJson>(jsonRepresentation);
            base.Initialize(jsonRepresentation);
            
            // Each height string is parsed as fractional foot-inch notation.
            BaseHeight = new Length(json.BaseHeight, LengthUnits.FractionalFootInches);
            BodyHeight = new Length(json.BodyHeight, LengthUnits.FractionalFootInches);
            BodyHeader1Height = new Length(json.BodyHeader1Height, LengthUnits.FractionalFootInches);
            BodyHeader2Height = new Length(json.BodyHeader2Height, LengthUnits.FractionalFootInches);
            // Select converts each rod diameter string lazily as SetConnectionSizes enumerates it.
            // An empty array yields no sizes, and a null array makes Select throw
            // ArgumentNullException.
            SetConnectionSizes(json.RodDiameters.Select(d => new Length(d, LengthUnits.FractionalFootInches)));
        }

        #endregion
    }
}
