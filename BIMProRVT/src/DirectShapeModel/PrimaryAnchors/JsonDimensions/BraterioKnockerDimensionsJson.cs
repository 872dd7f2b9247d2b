using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    /// <inheritdoc cref="PrimaryAnchorDimensionsBaseJson"/>
    class BraterioKnockerDimensionsJson : PrimaryAnchorDimensionsBaseJson
    {
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty("Description")]
        public new string Description { get; set; }

        /// <summary>
        /// Gets or sets the color code.
        /// </summary>
        [JsonProperty("ColorCode")]
        public string ColorCode { get; set; }

        /// <summary>
        /// Gets or sets the head plate diameter.
        /// </summary>
        [JsonProperty("HeadPlateDiameter")]
        public string HeadPlateDiameter { get; set; }

        /// <summary>
        /// Gets or sets the head plate thickness.
        /// </summary>
        [JsonProperty("HeadPlateThickness")]
        public string HeadPlateThickness { get; set; }

        /// <summary>
        /// Gets or sets the steel body outer diameter.
        /// </summary>
        [JsonProperty("SteelBodyOuterDiameter")]
        public string SteelBodyOuterDiameter { get; set; }

        /// <summary>
        /// Gets or sets the effective depth.
        /// </summary>
        [JsonProperty("EffectiveDepth")]
        public string EffectiveDepth { get; set; }

        /// <summary>
        /// Gets or sets the plastic sleeve diameter.
        /// </summary>
        [JsonProperty("PlasticSleeveDiameter")]
        public string PlasticSleeveDiameter { get; set; }
    }
}
