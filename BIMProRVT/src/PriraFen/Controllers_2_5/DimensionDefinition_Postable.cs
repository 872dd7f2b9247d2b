/*
 * Packs a list of dimension definitions and a tolerance into one body with data and tolerance
 * fields and posts it. It returns the definitions that ClientHelper.PostMany reads back from the
 * response.
 */
using Newtonsoft.Json;
using BradeLia.Fab.Authentication;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class DimensionDefinition_Postable
    {
        [JsonProperty(PropertyName = "data")]
        public List<DimensionDefinition> Data { get; set; } = new List<DimensionDefinition>();
        [JsonProperty(PropertyName = "tolerance")]
        public double? Tolerance { get; set; }

        public DimensionDefinition_Postable() { }

        public static List<DimensionDefinition> PostMany(string route, List<DimensionDefinition> dimensionDefinitions, double? tolerance = 0)
        {
            // The caller's list is assigned by reference, replacing the empty list that the
            // property initializer created.
            var postable = new DimensionDefinition_Postable()
            {
                Tolerance = tolerance,
                Data = dimensionDefinitions
            };

            var posted = ClientHelper.PostMany<DimensionDefinition_Postable, DimensionDefinition>(route, postable, client: BradeLiaFabRestClient.Instance.Client);

            return posted;
        }

    }
}
