/*
 * Maps a work stage record from the fab REST API and lists, posts and deletes stages under
 * /api/work-stages through the shared BradeLiaFabRestClient client. GetMany turns its filter
 * arguments into a query dictionary and drops any entry whose value is null before the request.
 * PostOne and DeleteOne hand the whole object to WorkStage_Postable and WorkStage_Deletable, each
 * with its own endpoint.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class WorkStage
    {
        /// <summary>
        /// Archived, Id, MetricWorkItemColumnName, ShippingBlockId, ShippingBlockPosition and
        /// StageCodeId all carry IgnoreOnPostConverter. The other fields use only their
        /// JsonProperty name.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "archived")]
        public int? Archived { get; set; }

        [JsonProperty(PropertyName = "bim")]
        public int? Bim { get; set; }

        [JsonProperty(PropertyName = "fab")]
        public int? Fab { get; set; }

        [JsonProperty(PropertyName = "field")]
        public int? Field { get; set; }

        [JsonProperty(PropertyName = "groupable")]
        public int? Groupable { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "locked")]
        public int? Locked { get; set; }

        [JsonProperty(PropertyName = "metric_work_item_column_id")]
        public int? MetricWorkItemColumnId { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "metric_work_item_column_name")]
        public string MetricWorkItemColumnName { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "nestable")]
        public int? Nestable { get; set; }

        [JsonProperty(PropertyName = "rejectable")]
        public int? Rejectable { get; set; }

        [JsonProperty(PropertyName = "shape")]
        public string Shape { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "shipping_block_id")]
        public int? ShippingBlockId { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "shipping_block_position")]
        public int? ShippingBlockPosition { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "stage_code_id")]
        public int? StageCodeId { get; set; }

        [JsonProperty(PropertyName = "stage_work_level_id")]
        public int? StageWorkLevelId { get; set; }

        /// <summary>
        /// Each bool? flag boxes into Convert.ToInt32(object), which gives 0 for null or false and
        /// 1 for true. For example, includeArchived true sends include_archived=1 and null sends 0,
        /// so the three flag keys are always present.
        /// </summary>
        public static List<WorkStage> GetMany(List<int> stageWorkLevelIds, bool? includeArchived = false, bool? excludeShippingBlocks = false, bool? onlyLoadingStages = false, string app_type = "fab")
        {
            // stage_work_level_ids becomes null for a null or empty list, and the Where filter
            // then drops that key, so no filter is sent. Otherwise duplicates are removed, so [2,
            // 2, 7] sends "2,7". A null app_type is dropped the same way.
            return ClientHelper.GetMany<WorkStage>("/api/work-stages/",
                                                   null,
                                                   new Dictionary<string, string>
                                                   {
                                                       { "app_type", app_type },
                                                       { "stage_work_level_ids", stageWorkLevelIds == null || stageWorkLevelIds.Count == 0
                                                                                 ? null
                                                                                 : string.Join(",", stageWorkLevelIds.Distinct()) },
                                                       { "include_archived", Convert.ToInt32(includeArchived).ToString() ?? "0" },
                                                       { "exclude_shipping_blocks", Convert.ToInt32(excludeShippingBlocks).ToString() ?? "0" },
                                                       { "loading_stages", Convert.ToInt32(onlyLoadingStages).ToString() ?? "0" }
                                                   }.Where(p => p.Value != null && p.Value != null)
                                                 .ToDictionary(p => p.Key, p => p.Value),
                                                   null,
                                                   BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Posts the given stage to /api/work-stages/ and returns whatever
        /// WorkStage_Postable.PostOne returns.
        /// </summary>
        public static WorkStage PostOne(WorkStage workflow)
        {
            return WorkStage_Postable.PostOne("/api/work-stages/", workflow, BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Sends the whole stage object, not just its Id, to /api/work-stages/delete/ and returns
        /// the result of WorkStage_Deletable.DeleteOne.
        /// </summary>
        public static WorkStage DeleteOne(WorkStage workflow)
        {
            return WorkStage_Deletable.DeleteOne("/api/work-stages/delete/", workflow, BradeLiaFabRestClient.Instance.Client);
        }
    }
}
