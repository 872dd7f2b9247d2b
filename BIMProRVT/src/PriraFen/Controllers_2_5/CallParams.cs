/*
 * Wraps a list of any element type under the JSON key "data".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class CallParams<T>
    {
        [JsonProperty(PropertyName = "data")]
        public List<T> Data { get; set; }
    }
}
