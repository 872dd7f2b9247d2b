using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Couplers;
using DirectShapeControl.Geometry.Couplers.Management;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors.JsonDimensions;
using BradeLia.Maths.Units;

namespace DirectShapeModel.PrimaryAnchors.Dimensions
{
    /// <summary>
    /// Braterio Power Stud catalog dimensions.
    /// </summary>
    [Export(typeof(PrimaryAnchorDimensionsBase))]
    class BraterioPowerStudDimensions : PrimaryAnchorDimensionsBase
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
            // A male stud takes no rod inside it, so there is no insert depth.
            get { return 0.0; }
        }

        /// <inheritdoc />
        public override double ZOffset
        {
            get
            {
                // The offset stacks half the coupler length, one nut and the coupler wall, so the
                // rod end sits above the anchor by that sum. For example, a 2 inch coupler, a 3/8
                // inch nut and the 0.1 inch wall give 1 + 0.375 + 0.1 = 1.475 inches.
                return Coupler.Length * 0.5 + NutHeight.Value + CouplerThickness.Value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the coupler for the current primary anchor.
        /// <see cref="AnchorSize"/>
        /// </summary>
        protected CouplerBuilder Coupler
        {
            get
            {
                var couplerManager = CouplerBuilderManager.GetInstance();
                // The coupler is looked up again on every read, keyed by AnchorSize, so it
                // reflects the current size and is null-sensitive until Initialize has set
                // AnchorSize.
                return couplerManager.GetCouplerGeometryByDiameter(AnchorSize);
            }
        }

        /// <summary>
        /// Gets or sets the anchor diameter.
        /// </summary>
        public Length AnchorSize { get; set; }

        /// <summary>
        /// Gets or sets the length of the anchor.
        /// </summary>
        public Length AnchorLength { get; set; }

        /// <summary>
        /// Gets or sets the length of the thread.
        /// </summary>
        public Length ThreadLength { get; set; }

        /// <summary>
        /// Gets or sets the nut height.
        /// </summary>
        public Length NutHeight { get; set; }

        /// <summary>
        /// Gets or sets the coupler thickness assumed to be 0.1 inch.
        /// </summary>
        public Length CouplerThickness { get; set; }

        #endregion

        #region Overrides of PrimaryAnchorCatalogDimensionsBase

        /// <inheritdoc />
        public override void Initialize(string jsonRepresentation)
        {
            // The typed model is parsed before base initialization so the specific fields are
            // available, while base.Initialize fills the shared catalog fields such as
            // RodDiameters.
            var json = GetJsonModel<BraterioPowerStudDimensionsJson>(jsonRepresentation);
            base.Initialize(jsonRepresentation);

            AnchorSize = new Length(json.AnchorSize, LengthUnits.FractionalFootInches);
            AnchorLength = new Length(json.AnchorLength, LengthUnits.FractionalFootInches);
            ThreadLength = new Length(json.ThreadLength, LengthUnits.FractionalFootInches);
            NutHeight = new Length(json.NutHeight, LengthUnits.FractionalFootInches);
            // The coupler wall thickness is fixed at 0.1 inch rather than read from the catalog
            // entry.
            CouplerThickness = new Length("0' 0 1/10\"", LengthUnits.FractionalFootInches);
            // RodDiameters comes from base.Initialize, so this call must stay after it.
            SetConnectionSizes(RodDiameters);
        }

        #endregion
    }
}
