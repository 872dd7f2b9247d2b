/*
 * JSON shape for a tough lock catalog entry keyed by SKU. It carries a description, height, width
 * and depth as text, and a size range array. Any key absent from the JSON leaves its property
 * null.
 */
using DirectShapeModel.CableHangerSystems.JsonModels;
using Newtonsoft.Json;
using System.Windows.Media.Media3D;
using BradeLia.Maths.Units;

namespace DirectShapeModel.CableHangerSystems.JsonModels
{
    internal class ToughLockDimensionJson
    {

        [JsonProperty("SKU")]
        public string SKU { get; set; }


        [JsonProperty("Description")]
        public string Description { get; set; }


        [JsonProperty("Height")]
        public string Height { get; set; }


        [JsonProperty("Width")]
        public string Width { get; set; }


        [JsonProperty("Depth")]
        public string Depth { get; set; }


        [JsonProperty("SizeRange")]
        public string[] SizeRange { get; set; }


    }
}
