/*
 * Maps a user record from JSON, binding each property to its key with JsonProperty: flags, ids,
 * feature and permission id lists, and nested system and user settings objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BradeLia.Fab.Authentication
{
    public class UserData
    {
        [JsonProperty("bim_user")]
        public bool? IsBIMProUser { get; set; }

        [JsonProperty("hw_user")]
        public bool? IsHangerWorksUser { get; set; }

        [JsonProperty("id")]
        public int? Id { get; set; }

        /// <summary>
        /// Both id lists start empty, so JSON without these keys still leaves lists that can be
        /// enumerated.
        /// </summary>
        [JsonProperty("features")]
        public List<int> FeatureIds { get; set; } = new List<int>();

        [JsonProperty("permissions")]
        public List<int> PermissionIds { get; set; } = new List<int>();

        [JsonProperty("roleID")]
        public int? RoleId { get; set; }

        [JsonProperty("systemSettings")]
        public SystemSettings SystemSettings { get; set; }

        [JsonProperty("username")]
        public string UserName { get; set; }

        [JsonProperty("userSettings")]
        public UserSettings UserSettings {get; set;}

        [JsonProperty("zohoContactId")]
        public string ZohoContactId { get; set; }
    }
}
