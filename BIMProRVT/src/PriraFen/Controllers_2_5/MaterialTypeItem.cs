/*
 * Maps a material type with nullable IsCut and IsBomable booleans, and loads every type from
 * /api/material-types through the shared client.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    public class MaterialTypeItem
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "is_cut")]
        public bool? IsCut { get; set; }

        [JsonProperty(PropertyName = "is_bomable")]
        public bool? IsBomable { get; set; }

        /// <summary>
        /// Returns ClientHelper's result unchanged, with no null guard of the kind
        /// ItemRequestData.GetItems adds.
        /// </summary>
        public static List<MaterialTypeItem> Get()
        {
            return ClientHelper.GetMany<MaterialTypeItem>(
                "/api/material-types",
                null,
                null,
                null,
                BradeLiaFabRestClient.Instance.Client);
        }
    }
}
