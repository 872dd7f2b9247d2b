/*
 * JSON body pairing an id, under the key idString, with a list of update entries; UpdateData stays
 * null until set.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class Package_Puttable_Data
    {
        [JsonProperty(PropertyName = "idString")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "updateData")]
        public List<Package_Puttable_UpdateData> UpdateData { get; set; }
    }
}
