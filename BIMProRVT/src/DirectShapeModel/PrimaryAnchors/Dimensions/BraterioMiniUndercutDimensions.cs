/*
 * Holds mini undercut insert dimensions read from catalog JSON and reports a female connection at
 * zero height, whose usable insert equals the effective depth. Initialize converts each string
 * field to a Length in fractional foot-inch notation and then registers the base RodDiameters as
 * connection sizes. AvaliableInsert and GetWireTouchPointZOffset both read EffectiveDepth, so they
 * depend on it being set first.
 */
using System.ComponentModel.Composition;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using BradeLia.Maths.Units;

namespace DirectShapeModel.PrimaryAnchors.Dimensions
{
    /// <summary>
    /// Braterio Mini Undercut Insert catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    class BraterioMiniUndercutDimensions : PrimaryAnchorDimensionsBase
    {
        #region Overrides of PrimaryAnchorCatalogDimensionsBase

        /// <inheritdoc />
        public override BoltConnectorType ConnectorType
        {
            get { return BoltConnectorType.Female; }
        }

        /// <inheritdoc />
        public override double AvaliableInsert
        {
            get { return EffectiveDepth.Value; }
        }

        /// <inheritdoc />
        public override double ZOffset
        {
            // The attach height is fixed at zero and does not depend on any stored dimension.
            get { return 0; }
        }

        /// <summary>
        /// Gets or sets the diameter (outside).
        /// </summary>
        public Length DiameterOutside { get; set; }

        /// <summary>
        /// Gets or sets the Length.
        /// </summary>
        public Length Length { get; set; }

        /// <summary>
        /// Gets or sets the thread depth.
        /// </summary>
        public Length ThreadDepth { get; set; }

        /// <summary>
        /// Gets or sets the effective depth.
        /// </summary>
        public Length EffectiveDepth { get; set; }
        #endregion

        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // The secondary anchor length is ignored, and the touch point sits one effective depth
            // below zero, e.g. an EffectiveDepth of 0.75 gives -0.75.
            return -EffectiveDepth.Value;
        }

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            // The typed model is read before base.Initialize runs on the same string.
            var json = GetJsonModel<BraterioMiniUndercutDimensionsJson>(jsonRepresentation);
            base.Initialize(jsonRepresentation);

            DiameterOutside = new Length(json.DiameterOutside, LengthUnits.FractionalFootInches);
            Length = new Length(json.Length, LengthUnits.FractionalFootInches);
            ThreadDepth = new Length(json.ThreadDepth, LengthUnits.FractionalFootInches);
            EffectiveDepth = new Length(json.EffectiveDepth, LengthUnits.FractionalFootInches);
            // RodDiameters is read only after base.Initialize has processed the string above.
            SetConnectionSizes(RodDiameters);
        }

        #endregion
    }
}
