/*
 * JSON-mapped geometry description made of three strings, each bound to the snake_case key named
 * in its attribute. Models compare by value across all three strings, and GetHashCode folds the
 * same three hashes together so equal models hash equally.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Elements
{
    public class GeometryModel
    {
        [JsonProperty(PropertyName = "coordinate_description")] public string CoordinateDescription { get; set; }
        [JsonProperty(PropertyName = "description")] public string Description { get; set; }
        [JsonProperty(PropertyName = "type")] public string GeometryType { get; set; }

        public override bool Equals(object obj)
        {
            var model = obj as GeometryModel;
            return model != null &&
                   CoordinateDescription == model.CoordinateDescription &&
                   Description == model.Description &&
                   GeometryType == model.GeometryType;
        }

        public override int GetHashCode()
        {
            var hashCode = -1054202167;
            // The default string comparer gives null a fixed hash, so properties left unset still
            // produce a hash.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CoordinateDescription);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(GeometryType);
            return hashCode;
        }
    }
}
