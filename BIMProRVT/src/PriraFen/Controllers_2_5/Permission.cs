/*
 * Reads the list of permission tiers, as id and name pairs, from /api/permissions/tiers through
 * the shared singleton client.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class Permission
    {

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        public static List<Permission> GetMany() => ClientHelper.GetMany<Permission>("/api/permissions/tiers", client: BradeLiaFabRestClient.Instance.Client);
    }
}
