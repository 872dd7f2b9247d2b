/*
 * Models a workflow record on the cloud API and wraps its list, create and delete calls over the
 * singleton BradeLiaFabRestClient client. Both list queries build a parameter dictionary and then
 * drop entries whose value is null, so only the filters the caller supplied reach
 * ClientHelper.GetMany. Create goes through IPostable<Workflow> and reduces its list reply to one
 * item, while delete is handed to Workflow_Puttable.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BradeLia.Fab.Authentication;
using RestSharp;
using System.Collections.Generic;
using System.Linq;
using System;  

namespace PriraFen.Controllers_2_5
{
    public class Workflow
    {

        #region Properties

        [JsonProperty(PropertyName = "active")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Active { get; set; }

        [JsonProperty(PropertyName = "archived")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Archived { get; set; }

        [JsonProperty(PropertyName = "archived_by")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? ArchivedBy { get; set; }            

        /// <summary>
        /// ArchivedOn and DeletedOn are int? here, whereas Package keeps the same keys as strings.
        /// </summary>
        [JsonProperty(PropertyName = "archived_on")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? ArchivedOn { get; set; }

        /// <summary>
        /// Bim, Fab, Field, FlowCodeId and Name carry no IgnoreOnPostConverter, and every other
        /// property in this class does.
        /// </summary>
        [JsonProperty(PropertyName = "bim")]        
        public int? Bim { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Deleted { get; set; }

        [JsonProperty(PropertyName = "deleted_by")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? DeletedBy { get; set; }

        [JsonProperty(PropertyName = "deleted_on")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? DeletedOn { get; set; }

        [JsonProperty(PropertyName = "fab")]        
        public int? Fab { get; set; }

        [JsonProperty(PropertyName = "field")]        
        public int? Field { get; set; }

        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "locked")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Locked { get; set; }

        [JsonProperty(PropertyName = "flow_code_id")]
        public int? FlowCodeId { get; set; }
            
        [JsonProperty(PropertyName = "name")]        
        public string Name { get; set; }
        #endregion

        /// <summary>
        /// Each null filter is dropped before the call, so GetMany() sends no parameters and
        /// GetMany("fab") sends only app_type. bool.ToString gives a capitalised "True" or "False",
        /// so includeArchived true is sent as True.
        /// </summary>
        public static List<Workflow> GetMany(string appType = null, bool? includeArchived = null)
            => ClientHelper.GetMany<Workflow>(route: "/api/work-flows/",
                                                    parameters: new Dictionary<string, string>()
                                                    {
                                                        { "app_type", appType },
                                                        { "include_archived", includeArchived?.ToString() }
                                                    }
                                                    .Where(p => p.Value != null && p.Value != null)
                                                    .ToDictionary(p => p.Key, p => p.Value),
                                                    client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// A null or empty list sends no ids parameter at all, so the call carries no id filter.
        /// Otherwise duplicates are removed before the comma join, so [3, 3, 5] sends 3 and 5 once
        /// each.
        /// </summary>
        public static List<Workflow> GetMany(List<int> ids)
            => ClientHelper.GetMany<Workflow>(route: "/api/work-flows/",
                                                    parameters: new Dictionary<string, string>()
                                                    {
                                                        { "ids", ids == null || ids.Count == 0 ? null : string.Join(",", ids.Distinct()) }
                                                    }
                                                    .Where(p => p.Value != null && p.Value != null)
                                                    .ToDictionary(p => p.Key, p => p.Value),
                                                    client: BradeLiaFabRestClient.Instance.Client);

        public static Workflow PostOne(Workflow workflow)
        {
            List<Workflow> items = IPostable<Workflow>.PostOne("/api/work-flows/",
                                                               workflow,
                                                               BradeLiaFabRestClient.Instance.Client);

            // A null reply from the post helper is returned as null. An empty list also yields
            // null through FirstOrDefault, and a longer list returns only its first workflow.
            if (items == null)
                return null;

            return items.FirstOrDefault();
        }

        public static Workflow DeleteOne(Workflow workflow)
        {
            // Uses the separate /api/work-flows/delete/ route and returns whatever
            // Workflow_Puttable.DeleteOne returns.
            return Workflow_Puttable.DeleteOne("/api/work-flows/delete/",
                                               workflow,
                                               BradeLiaFabRestClient.Instance.Client);
        }
        
        public override String ToString()
        {
            // Returns Name, which may be null.
            return Name;
        }
    }
}
