using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    /// <summary>
    /// Catalog lookup class for Primary Anchors dimensions.
    /// </summary>
    public class PrimaryAnchorDimensionsBaseJson
    {
        /// <summary>
        /// Gets or sets the catalog number of the hanger assembly.
        /// </summary>
        [JsonProperty("CatalogNumber")]
        public string CatalogNumber { get; set; }

        /// <summary>
        /// Gets or sets the description of the hanger assembly.
        /// </summary>
        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the rod and wire diameter sizes.
        /// </summary>
        [JsonProperty("RodDiameters")]
        public string[] RodDiameters { get; set; }
    }
}
