/*
 * Base JSON shape whose PossibleConnectionSizes string is inherited by the D-clip and threaded
 * stud assembly shapes.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.CableHangerSystems.JsonModels.WireAttachments.Base
{
    internal class WireAttachmentDimensionsJson
    {
        [JsonProperty("PossibleConnectionSizes")]
        public string PossibleConnectionSizes { get; set; }
    }
}
