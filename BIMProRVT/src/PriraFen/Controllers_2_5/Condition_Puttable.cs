/*
 * Builds the PUT body that deletes a condition, which holds the condition's id and a call_action
 * of "delete", and sends it to the given route with the optional client.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class Condition_Puttable
    {
        [JsonProperty(PropertyName = "condition_id")]
        public int ConditionId { get; set; }

        [JsonProperty(PropertyName = "call_action")]
        public string CallAction { get; set; } = CallActionOptions.Delete;

        /// <summary>
        /// GetValueOrDefault turns a null Id into 0, and CallAction is set again to the same value
        /// as its default.
        /// </summary>
        public static Condition DeleteOne(string route, Condition condition, RestClient client = null) => ClientHelper.PutOne<Condition_Puttable, Condition>(route, new Condition_Puttable
        {
            ConditionId = condition.Id.GetValueOrDefault(),
            CallAction = CallActionOptions.Delete
        }, client: client);

        public static class CallActionOptions
        {
            public const string Delete = "delete";
        }
    }
}
