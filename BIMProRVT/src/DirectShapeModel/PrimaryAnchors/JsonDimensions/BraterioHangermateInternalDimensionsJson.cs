/*
 * Reuses the hangermate JSON shape unchanged, under its own type name.
 */
using Newtonsoft.Json;

namespace DirectShapeModel.PrimaryAnchors.JsonDimensions
{
    class BraterioHangermateInternalDimensionsJson : BraterioHangermateDimensionsJson
    {

    }
}
