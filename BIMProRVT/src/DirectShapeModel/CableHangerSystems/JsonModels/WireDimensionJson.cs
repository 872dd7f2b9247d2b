/*
 * JSON shape for a wire catalog entry: a name and a diameter, both kept as text and bound by their
 * JsonProperty keys.
 */
using DirectShapeModel.CableHangerSystems.JsonModels;
using Newtonsoft.Json;
using DirectShapeModel.CableHangerSystems.JsonModels.WireAttachments.Base;

namespace DirectShapeModel.CableHangerSystems.JsonModels
{
    internal class WireDimensionJson
    {
        [JsonProperty("Name")]
        public string Name { get; set; }


        [JsonProperty("Diameter")]
        public string Diameter { get; set; }

    }
}
