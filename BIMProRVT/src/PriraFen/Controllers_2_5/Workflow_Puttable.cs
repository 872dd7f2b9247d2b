/*
 * Builds the PUT body that deletes a workflow, which holds only its work_flow_id.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class Workflow_Puttable
    {

        [JsonProperty(PropertyName = "work_flow_id")]
        public int WorkflowId { get; set; }

        public static Workflow DeleteOne(string route, Workflow workflow, RestClient client = null) => ClientHelper.PutOne<Workflow_Puttable, Workflow>(route, new Workflow_Puttable
        {
            WorkflowId = workflow.Id.GetValueOrDefault(-1)
        }, client: client);
    }
}
