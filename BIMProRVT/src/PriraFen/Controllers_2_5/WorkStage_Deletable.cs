/*
 * Builds the PUT body that deletes a work stage, sending app_type "fab" and the stage id as a
 * comma-joined string.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class WorkStage_Deletable
    {
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "fab";

        [JsonProperty(PropertyName = "stage_ids")]
        public string StageIds { get; set; }

        public static WorkStage DeleteOne(string route, WorkStage postable, RestClient client = null) => ClientHelper.PutOne<WorkStage_Deletable, WorkStage>(route, new WorkStage_Deletable
        {
            StageIds = string.Join(",", new List<int> { postable.Id.GetValueOrDefault() })
        }, client: client);
    }
}
