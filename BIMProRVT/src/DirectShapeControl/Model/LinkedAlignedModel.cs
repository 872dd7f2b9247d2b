/*
 * Maps string keys to AlignedModel records. GetDefault gives an empty map, while the parameterless
 * constructor leaves AlignedModels null.
 */
using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    public class LinkedAlignedModel
    {
        public Dictionary<string, AlignedModel> AlignedModels { get; set; }

        public LinkedAlignedModel() { }

        public LinkedAlignedModel(Dictionary<string, AlignedModel> alignedModels)
        {
            AlignedModels = alignedModels;
        }

        public static LinkedAlignedModel GetDefault()
            => new LinkedAlignedModel(new Dictionary<string, AlignedModel>());
    }
}
