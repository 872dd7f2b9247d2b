/*
 * Update counterpart of the postable wrapper: the list and tolerance go into one data/tolerance
 * body, are sent with ClientHelper.PutMany over the shared client, and the parsed definitions are
 * returned.
 */
using Newtonsoft.Json;
using BradeLia.Fab.Authentication;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class DimensionDefinition_Puttable
    {
        [JsonProperty(PropertyName = "data")]
        public List<DimensionDefinition> Data { get; set; } = new List<DimensionDefinition>();
        [JsonProperty(PropertyName = "tolerance")]
        public double? Tolerance { get; set; }

        public DimensionDefinition_Puttable() { }

        /// <summary>
        /// tolerance becomes 0 only when the argument is omitted; an explicit null, which
        /// DimensionDefinition.PutMany passes by default, stays null in the body.
        /// </summary>
        public static List<DimensionDefinition> PutMany(string route, List<DimensionDefinition> dimensionDefinitions, double? tolerance = 0)
        {
            var updatable = new DimensionDefinition_Puttable()
            {
                Tolerance = tolerance,
                Data = dimensionDefinitions
            };

            var posted = ClientHelper.PutMany<DimensionDefinition_Puttable, DimensionDefinition>(route, updatable, client: BradeLiaFabRestClient.Instance.Client);

            return posted;
        }

    }
}
