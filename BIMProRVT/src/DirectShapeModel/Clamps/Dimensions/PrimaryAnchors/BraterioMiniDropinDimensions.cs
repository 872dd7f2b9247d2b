/*
 * Builds the dimensions of a drop-in primary anchor from one JSON catalog entry and registers the
 * class with MEF as a PrimaryAnchorDimensionsBase. Initialize reads the anchor's own sizes, lets
 * the base fill Name, Description and RodDiameters, and then copies RodDiameters into
 * ConnectionSizes. The edge, offset and insert values all derive from ThreadDepth and
 * LengthOverall.
 */
using System.ComponentModel.Composition;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using BradeLia.Maths.Units;

namespace DirectShapeModel.Clamps.Dimensions.PrimaryAnchors
{
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    internal class BraterioMiniDropinDimensions : PrimaryAnchorDimensionsBase
    {
        public override BoltConnectorType ConnectorType => BoltConnectorType.Female;

        public override double AvaliableInsert => this.ThreadDepth.Value;

        public override double ZOffset => this.OutsideEdgeHeight.Value;

        /// <summary>
        /// Five percent of LengthOverall. A LengthOverall of 2 gives 0.1 for both edge values.
        /// </summary>
        public Length OutsideEdgeWidth => 0.05 * this.LengthOverall;

        public Length OutsideEdgeHeight => 0.05 * this.LengthOverall;


        public Length DiameterOutside { get; set; }

        public Length LengthOverall { get; set; }
        
        public Length ThreadDepth { get; set; }

        public override double GetWireTouchPointZOffset(double secondaryAnchorLength)
        {
            // secondaryAnchorLength is ignored. A ThreadDepth of 0.5 and an edge of 0.1 give -0.4.
            return -this.ThreadDepth.Value + this.OutsideEdgeWidth.Value;
        }

        public override void Initialize(string jsonRepresentation)
        {
            var model = this.GetJsonModel<BraterioMiniDropinDimensionsJson>(jsonRepresentation);
            base.Initialize(jsonRepresentation);
            this.DiameterOutside = new Length(model.DiameterOutside, LengthUnits.FractionalFootInches);
            this.LengthOverall = new Length(model.LengthOverall, LengthUnits.FractionalFootInches);
            this.ThreadDepth = new Length(model.ThreadDepth, LengthUnits.FractionalFootInches);

            this.SetConnectionSizes(this.RodDiameters);
        }
    }
}
