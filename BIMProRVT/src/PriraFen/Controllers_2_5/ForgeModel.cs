/*
 * Maps a cloud model record to JSON and reads or saves such records over the shared
 * BradeLiaFabRestClient instance. Every static request method first checks whether the signed-in
 * token's feature ids contain 29. Without it, or when any link of that chain is null, calls go to
 * the "/api/forge" or "/api/jobs/models" routes with a legacy payload; with it, they go to
 * "/api/forgev2". GetUserPattern is a standalone string helper that no method here calls.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace PriraFen.Controllers_2_5
{
    public class ForgeModel
    {
        /// <summary>
        /// Id, IsActive and the created and updated stamps carry IgnoreOnPostConverter; the other
        /// properties serialize with plain JsonProperty names.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created_at")]
        public string CreatedAt { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created_auid")]
        public string CreatedAuid { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created_by")]
        public int? CreatedBy { get; set; }

        [JsonProperty(PropertyName = "folder_id")]
        public string FolderId { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "is_active")]
        public int? IsActive { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "model_guid")]
        public string ModelGuid { get; set; }

        [JsonProperty(PropertyName = "model_name")]
        public string ModelName { get; set; }

        [JsonProperty(PropertyName = "package_ids")]
        public string PackageIds { get; set; }

        [JsonProperty(PropertyName = "project_guid")]
        public string ProjectGuid { get; set; }

        [JsonProperty(PropertyName = "project_id")]
        public string ProjectId { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "updated_at")]
        public string UpdatedAt { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "updated_auid")]
        public string UpdatedAuid { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "updated_by")]
        public int? UpdatedBy { get; set; }

        [JsonProperty(PropertyName = "urn")]
        public string Urn { get; set; }

        public static string GetUserPattern(string username)
        {
            var index = username.LastIndexOf("@");
            var index2 = username.IndexOf(".", index);
            var userDomain = username.Substring(index + 1, index2 - index - 1); //domain is after @ before .
            return $"{userDomain}";
        }

        public static List<ForgeModel> GetMany(int jobId)
        {
            // The ?. chain yields null when the client, token, user data or feature list is
            // missing, and ?? true then sends the call down the legacy branch. Only a present list
            // that contains 29 reaches the forgev2 route below.
            if (!BradeLiaFabRestClient.Instance?.Token?.UserData?.FeatureIds?.Contains(29) ?? true)
            {
                // The legacy listing lives under the jobs route rather than the forge route and is
                // filtered by job_id.
                var route1 = "/api/jobs/models";
                var query1 = new Dictionary<string, string>()
                {
                    { "job_id", jobId.ToString() }
                }.Where(p => p.Value != null && p.Value != null).ToDictionary(p => p.Key, p => p.Value);
                return ClientHelper.GetMany<ForgeModel>(route1, parameters: query1, client: BradeLiaFabRestClient.Instance.Client);
            }

            var route = "/api/forgev2";
            var query = new Dictionary<string, string>()
                {
                    { "job_id", jobId.ToString() }
                }.Where(p => p.Value != null && p.Value != null).ToDictionary(p => p.Key, p => p.Value);

            return ClientHelper.GetMany<ForgeModel>(route, parameters: query, client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Fetches one model by id, putting the id both in the route path and in an "id" query
        /// parameter on whichever route the feature check picks.
        /// </summary>
        public static ForgeModel GetOne(int id)
        {
            if (!BradeLiaFabRestClient.Instance?.Token?.UserData?.FeatureIds?.Contains(29) ?? true)
            {
                var route1 = $"/api/forge/{id}";
                var query1 = new Dictionary<string, string>()
                {
                    { "id", id.ToString() }
                }.Where(p => p.Value != null && p.Value != null).ToDictionary(p => p.Key, p => p.Value);

                return ClientHelper.GetOne<ForgeModel>(route1, parameters: query1, client: BradeLiaFabRestClient.Instance.Client);
            }

            var route = $"/api/forgev2/{id}";
            var query = new Dictionary<string, string>()
            {
                { "id", id.ToString() }
            }.Where(p => p.Value != null && p.Value != null).ToDictionary(p => p.Key, p => p.Value);

            return ClientHelper.GetOne<ForgeModel>(route, parameters: query, client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Saves a model link and returns the server's reply as a ForgeModel. Package ids are
        /// deduplicated and sorted ascending before joining, e.g. [5, 2, 5] becomes "2,5", and a
        /// null or empty list sends null.
        /// </summary>
        public static ForgeModel PostOne(string cloudModelGuid, string cloudProjectGuid, int jobId, List<int> packageIds, string revitFilePath, int userId, string userEmailDomain)
        {
            if (!BradeLiaFabRestClient.Instance?.Token?.UserData?.FeatureIds?.Contains(29) ?? true)
            {
                // Only the legacy payload carries userEmailDomain; the forgev2 branch does not use
                // that argument.
                var legacyObj = new ForgeModel_Postable_Legacy()
                {
                    CloudModelGuid = cloudModelGuid,
                    CloudProjectGuid = cloudProjectGuid,
                    JobId = jobId,
                    PackageIds = packageIds == null || packageIds.Count == 0 ? null : string.Join(",", packageIds.Distinct().OrderBy(p => p)),
                    RevitFilePath = revitFilePath,
                    UserId = userId,
                    UserEmailDomain = userEmailDomain
                };
                // Both payload types are posted through ForgeModel_Postable.PostOne, and only the
                // route differs between them.
                return ForgeModel_Postable.PostOne("/api/forge/save-model", legacyObj, client: BradeLiaFabRestClient.Instance.Client);
            }
            else
            {
                var obj = new ForgeModel_Postable()
                {
                    CloudModelGuid = cloudModelGuid,
                    CloudProjectGuid = cloudProjectGuid,
                    JobId = jobId,
                    PackageIds = packageIds == null || packageIds.Count == 0 ? null : string.Join(",", packageIds.Distinct().OrderBy(p => p)),
                    RevitFilePath = revitFilePath,
                    UserId = userId,
                };

                return ForgeModel_Postable.PostOne("/api/forgev2/save-model", obj, client: BradeLiaFabRestClient.Instance.Client);
            }
        }

        /// <summary>
        /// Builds the same payloads and picks the same route as PostOne, but returns the Task from
        /// ForgeModel_Postable.PostOneAsync with no ForgeModel result. Callers must await it to
        /// observe completion or errors.
        /// </summary>
        public static Task PostOneAsync(string cloudModelGuid, string cloudProjectGuid, int jobId, List<int> packageIds, string revitFilePath, int userId, string userEmailDomain)
        {
            if (!BradeLiaFabRestClient.Instance?.Token?.UserData?.FeatureIds?.Contains(29) ?? true)
            {
                var legacyObj = new ForgeModel_Postable_Legacy()
                {
                    CloudModelGuid = cloudModelGuid,
                    CloudProjectGuid = cloudProjectGuid,
                    JobId = jobId,
                    PackageIds = packageIds == null || packageIds.Count == 0 ? null : string.Join(",", packageIds.Distinct().OrderBy(p => p)),
                    RevitFilePath = revitFilePath,
                    UserId = userId,
                    UserEmailDomain = userEmailDomain
                };
                return ForgeModel_Postable.PostOneAsync("/api/forge/save-model", legacyObj, client: BradeLiaFabRestClient.Instance.Client);
            }
            else
            {
                var obj = new ForgeModel_Postable()
                {
                    CloudModelGuid = cloudModelGuid,
                    CloudProjectGuid = cloudProjectGuid,
                    JobId = jobId,
                    PackageIds = packageIds == null || packageIds.Count == 0 ? null : string.Join(",", packageIds.Distinct().OrderBy(p => p)),
                    RevitFilePath = revitFilePath,
                    UserId = userId,
                };

                return ForgeModel_Postable.PostOneAsync("/api/forgev2/save-model", obj, client: BradeLiaFabRestClient.Instance.Client);
            }
        }
    }
}
