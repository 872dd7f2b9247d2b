/*
 * Maps a joining procedure record with an id, a name and a deleted flag, and fetches the full list
 * from /api/joining-procedures.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    public class JoiningProcedureItem
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        public bool? Deleted { get; set; }

        /// <summary>
        /// Deleted records are not filtered out here, so callers must check Deleted themselves.
        /// </summary>
        public static List<JoiningProcedureItem> Get()
        {
            return ClientHelper.GetMany<JoiningProcedureItem>(
                    "/api/joining-procedures",
                    null,
                    null,
                    null,
                    BradeLiaFabRestClient.Instance.Client);
        }
    }
}
