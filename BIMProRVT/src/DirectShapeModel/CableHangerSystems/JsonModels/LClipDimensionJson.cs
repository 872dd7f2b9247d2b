/*
 * Raw text form of an L-clip catalog entry, with one string per dimension.
 * LClipDimensions.Initialize parses each as a fractional foot-inch Length.
 */
using DirectShapeModel.CableHangerSystems.Dimensions;
using BradeLia.Maths.Units;
using DirectShapeModel.Catalogs;
using DirectShapeModel.CableHangerSystems.JsonModels;
using Newtonsoft.Json;
using Brimeto.Library.Data.Core;

namespace DirectShapeModel.CableHangerSystems.JsonModels
{
    internal class LClipDimensionJson
    {
        /// <summary>
        /// Keys match the JSON exactly through JsonProperty. No key here supplies a name, so the
        /// L-clip name is set in code.
        /// </summary>
        [JsonProperty("Height")]
        public string Height { get; set; }


        [JsonProperty("TopExtension")]
        public string TopExtension { get; set; }


        [JsonProperty("TopHoleDiameter")]
        public string TopHoleDiameter { get; set; }


        [JsonProperty("SideHoleDiameter")]
        public string SideHoleDiameter { get; set; }


        [JsonProperty("MaterialWidth")]
        public string MaterialWidth { get; set; }


        [JsonProperty("MaterialThickness")]
        public string MaterialThickness { get; set; }

    }
}
