/*
 * Maps one D-clip catalog JSON object onto string fields by their JsonProperty keys.
 * PossibleConnectionSizes is inherited from the wire attachment base. Lengths stay raw text, and
 * nothing here parses them.
 */
namespace DirectShapeModel.CableHangerSystems.JsonModels
{
    internal class DClipDimensionJson : WireAttachments.Base.WireAttachmentDimensionsJson
    {
        [Newtonsoft.Json.JsonProperty("Name")]
        public string Name { get; set; }

        /// <summary>
        /// The attribute string, not the property name, is the key read from JSON. Renaming the
        /// property alone keeps the mapping.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ClearenceHoleSize")]
        public string ClearenceHoleSize { get; set; }

        [Newtonsoft.Json.JsonProperty("Description")]
        public string Description { get; set; }

        [Newtonsoft.Json.JsonProperty("L")]
        public string L { get; set; }

        [Newtonsoft.Json.JsonProperty("W")]
        public string W { get; set; }

        [Newtonsoft.Json.JsonProperty("T")]
        public string T { get; set; }

        [Newtonsoft.Json.JsonProperty("SuggestedScrewBolt")]
        public string SuggestedScrewBolt { get; set; }

        /// <summary>
        /// A JSON array of strings; an absent key leaves it null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("SizeRange")]
        public string[] SizeRange { get; set; }
    }
}
