/*
 * Builds POST bodies that create a work stage under app_type "fab" and returns the WorkStage the
 * call yields. The body comes either from a prepared WorkStage_Postable or from wrapping one
 * WorkStage in a one-item callParams list.
 */
using BradeLia.Fab.Authentication;
using PriraFen.Controllers_2_5;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class WorkStage_Postable
    {
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "fab";

        [JsonProperty(PropertyName = "callParams")]
        public CallParams<WorkStage> CallParams { get; set; }

        /// <summary>
        /// This overload uses the shared singleton client, while the other overload takes the
        /// client as an argument.
        /// </summary>
        public static WorkStage PostOne(string route, WorkStage_Postable postableCollection) => ClientHelper.PostOne<WorkStage_Postable, WorkStage>(route, postableCollection, client: BradeLiaFabRestClient.Instance.Client);

        public static WorkStage PostOne(string route, WorkStage postable, RestSharp.RestClient client = null) => ClientHelper.PostOne<WorkStage_Postable, WorkStage>(route, new WorkStage_Postable
        {
            CallParams = new CallParams<WorkStage>
            {
                Data = new List<WorkStage> { postable }
            }
        }, client: client);
    }
}
