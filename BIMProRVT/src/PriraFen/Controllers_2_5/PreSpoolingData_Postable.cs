/*
 * Envelope for the bulk pre-spooling post: outgoing records travel under data, and the reply,
 * deserialized into this same type, reports saved records in created and updated plus an error
 * text. PreSpoolingData.PostMany calls PostOne and merges the two reply lists.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace PriraFen.Controllers_2_5
{
    public class PreSpoolingData_Postable
    {
        [JsonProperty(PropertyName = "data")]
        public List<PreSpoolingData> Data { get; set; }

        [JsonProperty(PropertyName = "created")]
        public List<PreSpoolingData> Created { get; set; }

        [JsonProperty(PropertyName = "updated")]
        public List<PreSpoolingData> Updated { get; set; }

        /// <summary>
        /// Converted by IgnoreOnPostConverter, unlike the record lists.
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public String Error { get; set; }

        /// <summary>
        /// Wraps the records in a new envelope and posts it to /api/pre-spooling/ with both
        /// dictionary arguments null; whatever ClientHelper.PostOne returns, null included, passes
        /// back unchanged.
        /// </summary>
        public static
            PreSpoolingData_Postable PostOne(List<PreSpoolingData> preSpoolingDatas)
        {
            var objs =
                ClientHelper.PostOne<PreSpoolingData_Postable>("/api/pre-spooling/",
                    new PreSpoolingData_Postable()
                    {
                        Data = preSpoolingDatas
                    },
                 (Dictionary<String, String>)null,
                 (Dictionary<String, String>)null,
                 BradeLiaFabRestClient.Instance.Client);

            return objs;
        }
    }
}
