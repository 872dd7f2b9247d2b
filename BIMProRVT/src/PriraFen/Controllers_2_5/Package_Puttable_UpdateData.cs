/*
 * Single update entry for Package_Puttable_Data, holding only an area value.
 */
using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    public class Package_Puttable_UpdateData
    {
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }
    }
}
