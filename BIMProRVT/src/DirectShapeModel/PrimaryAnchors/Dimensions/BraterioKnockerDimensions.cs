using System;
using System.ComponentModel.Composition;
using System.Linq;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using Newtonsoft.Json;
using BradeLia.Maths.Units;

namespace DirectShapeModel.PrimaryAnchors.Dimensions
{
	/// <summary>
	/// Braterio Knocker (a.k.a.: Knocker) catalog dimensions.
	/// </summary>
	internal class BraterioKnockerDimensions : PrimaryAnchorDimensionsBase
    {
        #region Overrides of PrimaryAnchorDimensionsBase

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
            get 
            {
                // The anchor is female and flush, so no height offset is added.
                return 0;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the color code.
        /// </summary>
        public string ColorCode { get; set; }

        /// <summary>
        /// Gets or sets the head plate diameter.
        /// </summary>
        public Length HeadPlateDiameter { get; set; }

        /// <summary>
        /// Gets or sets the head plate thickness.
        /// </summary>
        public Length HeadPlateThickness { get; set; }

        /// <summary>
        /// Gets or sets the steel body outer diameter.
        /// </summary>
        public Length SteelBodyOuterDiameter { get; set; }

        /// <summary>
        /// Gets or sets the effective depth.
        /// </summary>
        public Length EffectiveDepth { get; set; }

        /// <summary>
        /// Gets or sets the plastic sleeve diameter.
        /// </summary>
        public Length PlasticSleeveDiameter { get; set; }

        #endregion

        #region Overrides of PrimaryAnchorDimensionsBase

        /// <inheritdoc />
        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // The touch point goes up into the anchor by the shorter of the effective depth and
            // the secondary anchor length. For example, a 1 inch depth with a 3/4 inch secondary
            // anchor gives -0.75.
            return -Math.Min(EffectiveDepth.Value, secondaryAnchorLength);
        }

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            var json = GetJsonModel<BraterioKnockerDimensionsJson>(jsonRepresentation);
            base.Initialize(jsonRepresentation);
            // ColorCode is copied as text, and every other field is parsed as a fractional
            // foot-inch length.
            ColorCode = json.ColorCode;
            HeadPlateDiameter = new Length(json.HeadPlateDiameter, LengthUnits.FractionalFootInches);
            HeadPlateThickness = new Length(json.HeadPlateThickness, LengthUnits.FractionalFootInches);
            SteelBodyOuterDiameter = new Length(json.SteelBodyOuterDiameter, LengthUnits.FractionalFootInches);
            EffectiveDepth = new Length(json.EffectiveDepth, LengthUnits.FractionalFootInches);
            PlasticSleeveDiameter = new Length(json.PlasticSleeveDiameter, LengthUnits.FractionalFootInches);
            // This uses the rod diameters set by base.Initialize, so it must run after that call.
            SetConnectionSizes(RodDiameters);
        }

        #endregion
    }

	/// <summary>
	/// Braterio Knocker for Pan deck catalog dimensions.
	/// </summary>
	[Export(typeof(PrimaryAnchorDimensionsBase))]
	class BraterioPanKnockerDimensions : BraterioKnockerDimensions
	{
	}

	/// <summary>
	/// Braterio Knocker for Wood catalog dimensions.
	/// </summary>
	[Export(typeof(PrimaryAnchorDimensionsBase))]
	class BraterioWoodKnockerDimensions : BraterioKnockerDimensions
	{

	}
}
