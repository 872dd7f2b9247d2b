/*
 * JSON model listing the unique IDs of the direct shapes aligned to an element.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    public class AlignedModel
    {
        /// <summary>
        /// NullValueHandling.Ignore leaves out a null list when writing and skips a null value when
        /// reading, so the default empty list is kept.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IList<string> AlignedDirectShapesUniqueId { get; set; } = new List<string>();

        public AlignedModel() { }

        public AlignedModel(IList<string> alignedDirectShape)
        {
            AlignedDirectShapesUniqueId = alignedDirectShape;
        }

        public static AlignedModel GetDefault()
            => new AlignedModel(new List<string>());
    }
}
