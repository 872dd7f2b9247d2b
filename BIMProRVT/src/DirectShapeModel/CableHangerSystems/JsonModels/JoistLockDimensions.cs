/*
 * Holds two JSON shapes. The first describes a single threaded stud: an SKU and five size strings,
 * read by ThreadedStudDimensions.Initialize. The second describes a threaded stud assembly, which
 * names its stud by text and adds a description, size range and drop length.
 */
using DirectShapeModel.CableHangerSystems.JsonModels;
using Newtonsoft.Json;
using BradeLia.Maths.Units;

namespace DirectShapeModel.CableHangerSystems.JsonModels
{
    internal class ThreadedStudDimensionJson
    {
        [JsonProperty("SKU")]
        public string SKU { get; set; }


        [JsonProperty("StudLength")]
        public string StudLength { get; set; }


        [JsonProperty("StudDiameter")]
        public string StudDiameter { get; set; }


        [JsonProperty("HoleDiameter")]
        public string HoleDiameter { get; set; }


        [JsonProperty("HeadHexagonWidth")]
        public string HeadHexagonWidth { get; set; }

        [JsonProperty("HeadHeight")]
        public string HeadHeight { get; set; }

    }

    internal class ThreadedStudAssemblyDimensionJson : DirectShapeModel.CableHangerSystems.JsonModels.WireAttachments.Base.WireAttachmentDimensionsJson
    {
        [JsonProperty("SKU")]
        public string SKU { get; set; }


        [JsonProperty("Description")]
        public string Description { get; set; }


        /// <summary>
        /// A stud referenced by name, not nested dimensions. The assembly resolves it through the
        /// catalog register to get its connection size.
        /// </summary>
        [JsonProperty("ThreadedStud")]
        public string ThreadedStud { get; set; }

        [JsonProperty("SizeRange")]
        public string[] SizeRange { get; set; }


        [JsonProperty("DropLength")]
        public string DropLength { get; set; }

    }

}
