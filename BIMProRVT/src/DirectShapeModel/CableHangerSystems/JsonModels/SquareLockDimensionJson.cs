/*
 * JSON shape for a square lock entry. SquareLockDimensions.Initialize copies Name and SizeRange
 * and assigns the W, L and D strings to its Length properties.
 */
namespace DirectShapeModel.CableHangerSystems.JsonModels
{
    internal class SquareLockDimensionJson
    {
        [Newtonsoft.Json.JsonProperty("Name")]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonProperty("W")]
        public string W { get; set; }

        [Newtonsoft.Json.JsonProperty("L")]
        public string L { get; set; }

        [Newtonsoft.Json.JsonProperty("D")]
        public string D { get; set; }

        [Newtonsoft.Json.JsonProperty("SizeRange")]
        public string[] SizeRange { get; set; }
    }
}
