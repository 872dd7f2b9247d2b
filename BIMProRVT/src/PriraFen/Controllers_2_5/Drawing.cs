/*
 * Models a drawing record as JSON and wraps each drawings endpoint in a static call that picks the
 * route, the query parameters and the shared singleton client. Reads go straight to ClientHelper,
 * while creation, updates, approvals and resubmission go through the Drawing_Postable,
 * Drawing_Puttable and related types that shape the request body. Deletion is a PUT to a delete
 * route whose path carries one id or a comma-joined list of ids. DrawingExtensions maps a Drawing
 * onto the smaller Drawing_Simple shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Elements;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    public class Drawing
    {

        [JsonProperty(PropertyName = "drawing_area")]
        public string DrawingArea { get; set; }

        [JsonProperty(PropertyName = "drawing_status")]
        public string DrawingStatus { get; set; }

        /// <summary>
        /// DueDate is an int?, not a DateTime, and is copied unchanged into Drawing_Simple.DueDate.
        /// </summary>
        [JsonProperty(PropertyName = "due_date")]
        public int? DueDate { get; set; }

        [JsonProperty(PropertyName = "est_time_left")]
        public double? EstTimeLeft { get; set; }

        [JsonProperty(PropertyName = "fp_budget")]
        public double? FpBudget { get; set; }

        [JsonProperty(PropertyName = "hours_ahead_behind")]
        public float? HoursAheadBehind { get; set; }

        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "on_hold")]
        public bool? OnHold { get; set; }

        [JsonProperty(PropertyName = "original_name")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public string OriginalName { get; set; }

        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }

        [JsonProperty(PropertyName = "percent_complete")]
        public double? PercentComplete { get; set; }

        [JsonProperty(PropertyName = "work_flow_id")]
        public int? WorkFlowId { get; set; }

        [JsonProperty(PropertyName = "work_flow_name")]
        public string WorkFlowName { get; set; }

        /// <summary>
        /// Kept as the raw JSON string, and no date parsing happens here.
        /// </summary>
        [JsonProperty(PropertyName = "fab_completed_on")]
        public string FabCompletedOn { get; set; }

        [JsonProperty(PropertyName = "work_item_count")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? WorkItemCount { get; set; }

        /// <summary>
        /// Asks only for active drawings of one package: packageIds carries the single id and
        /// is_active is fixed to "1".
        /// </summary>
        public static List<Drawing> GetMany(int packageId) => ClientHelper.GetMany<Drawing>("/api/drawings", parameters: new Dictionary<string, string> {
            {"packageIds", packageId.ToString() },
            {"is_active", "1" }
        }, client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// All ids go into the path joined by commas, and a null entry joins as an empty string, so
        /// ids 4, null, 7 give /api/drawings/4,,7.
        /// </summary>
        public static ICollection<Drawing> GetMany(IEnumerable<int?> drawingIds) => ClientHelper.GetMany<Drawing>($"/api/drawings/{string.Join(",", drawingIds)}");

        /// <summary>
        /// The id is sent twice, once in the path and once as an ids parameter that starts with a
        /// comma; for example, drawingId 12 gives ids=",12".
        /// </summary>
        public static Drawing GetOne(int drawingId) => ClientHelper.GetOne<Drawing>($"/api/drawings/{drawingId}", parameters: new Dictionary<string, string>
        {
            { $"ids", $",{drawingId}" }
        }, client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Both pending-approval calls share one route and app_type "fab". Passing drawing_id asks
        /// for one drawing and passing package_id asks for a list.
        /// </summary>
        public static Drawing GetOne_PendingApproval(int drawingId) => ClientHelper.GetOne<Drawing>($"/api/drawings/pending-approval", parameters: new Dictionary<string, string>
        {
            { "app_type", "fab" },
            { "drawing_id", drawingId.ToString() }
        }, client: BradeLiaFabRestClient.Instance.Client);

        public static List<Drawing> GetMany_PendingApproval(int packageId) => ClientHelper.GetMany<Drawing>($"/api/drawings/pending-approval", parameters: new Dictionary<string, string>
        {
            { "app_type", "fab" },
            { "package_id", packageId.ToString() }
        }, client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Posts an anonymous body that holds the guids list and the package ids joined by commas,
        /// so "3","5" gives package_ids "3,5" and no package ids gives an empty string.
        /// </summary>
        public static List<Drawing> PostManyByGuids(List<string> guids, params string[] packageIds) => ClientHelper.PostMany<object, Drawing>($"/api/drawings/drawings-by-guid", new
        {
            guids,
            package_ids = string.Join(",", packageIds)
        });

        public static void PutMany_ResubmitForApproval(List<int> drawingIds) => Drawing_Puttable_ResubmitForApproval.PutMany("/api/drawings/resubmit", drawingIds, BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// All three PostMany overloads post to /api/drawings/{packageId} with app_type "revit".
        /// The overloads that take PDF paths first drop duplicate paths with Distinct, so two
        /// identical paths are sent only once.
        /// </summary>
        public static List<Drawing> PostMany(List<Drawing> drawings, int packageId) => Drawing_Postable.PostMany(packageId, drawings, "revit", client: BradeLiaFabRestClient.Instance.Client);

        public static List<Drawing> PostMany(List<string> pdfFilePaths, int packageId) => Drawing_Postable.PostMany(packageId, pdfFilePaths.Distinct().ToList(), "revit", client: BradeLiaFabRestClient.Instance.Client);

        public static List<Drawing> PostMany(List<Drawing> drawings, List<string> pdfFilePaths, int packageId) => Drawing_Postable.PostMany(packageId, drawings, pdfFilePaths.Distinct().ToList(), "revit", client: BradeLiaFabRestClient.Instance.Client);

        public static Drawing PutOne(Drawing drawing) => Drawing_Puttable.PutOne($"/api/drawings/{drawing.Id}", drawing, client: BradeLiaFabRestClient.Instance.Client);

        public static void PutMany_ApproveWork(List<Drawing> drawings, bool resetCompletedWork) => Drawing_Puttable_ApproveWork.PutMany($"/api/drawings/approve-work", drawings, resetCompletedWork, client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Deletion uses PUT, not DELETE, with the drawing itself as the body.
        /// </summary>
        public static void DeleteOne(Drawing drawing) => ClientHelper.PutOne<Drawing>($"/api/drawings/delete/{drawing.Id}", drawing, client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Distinct removes repeated ids before they are joined, so drawings with ids 5, 5, 8
        /// produce /api/drawings/delete/5,8, and the body is null.
        /// </summary>
        public static void DeleteMany(List<Drawing> drawings) => ClientHelper.PutOne<Drawing>($"/api/drawings/delete/{string.Join(",", drawings.Select(p => p.Id).Distinct())}", null, client: BradeLiaFabRestClient.Instance.Client);
    }

    internal static class DrawingExtensions
    {
        public static Drawing_Simple AsDrawing_Simple(this Drawing drawing) => new Drawing_Simple
        {
            Area = string.IsNullOrWhiteSpace(drawing.DrawingArea) ? "NULL" : drawing.DrawingArea,
            DueDate = drawing.DueDate,
            Id = drawing.Id,
            JobId = drawing.JobId,
            DrawingName = drawing.Name,
            OnHold = Convert.ToInt32(drawing.OnHold ?? false),
            PackageId = drawing.PackageId,
            WorkFlowId = drawing.WorkFlowId
        };
    }
}
