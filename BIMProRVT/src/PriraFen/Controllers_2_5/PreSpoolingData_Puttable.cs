/*
 * JSON body pairing a non-nullable package id (0 unless set) with ids held as a single string.
 */
using Newtonsoft.Json;
using System;

namespace PriraFen.Controllers_2_5
{
    public class PreSpoolingData_Puttable
    {
        [JsonProperty(PropertyName = "package_id")]
        public int PackageId { get; set; }

        [JsonProperty(PropertyName = "ids")]
        public String Ids { get; set; }
    }
}
