/*
 * Request bodies for registering a cloud model. ForgeModel_Postable holds the model and project
 * guids, job, package ids, file path and user, and ForgeModel_Postable_Legacy adds a user_pattern
 * field. Each class offers a blocking PostOne that returns the parsed ForgeModel and a
 * PostOneAsync that returns only a Task. Both forward the caller's route and client to
 * ClientHelper.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Threading.Tasks;

namespace PriraFen.Controllers_2_5
{
    public class ForgeModel_Postable_Legacy : ForgeModel_Postable
    {
        [JsonProperty(PropertyName = "user_pattern")]
        public string UserEmailDomain { get; set; }

        public static ForgeModel PostOne(string route, ForgeModel_Postable_Legacy forgeModel_Postable, RestClient client)
        {
            ForgeModel response = ClientHelper.PostOne<ForgeModel_Postable_Legacy, ForgeModel>(route, forgeModel_Postable, client: client);

            return response;
        }
        /// <summary>
        /// The returned Task carries no ForgeModel, so callers can await completion but get no
        /// result from this method.
        /// </summary>
        public static Task PostOneAsync(string route, ForgeModel_Postable_Legacy forgeModel_Postable, RestClient client)
        {
            return ClientHelper.PostOneAsync(route, forgeModel_Postable, client: client);
        }
    }
    public class ForgeModel_Postable
    {
        [JsonProperty(PropertyName = "cloud_model_guid")]
        public string CloudModelGuid { get; set; }
        [JsonProperty(PropertyName = "cloud_project_guid")]
        public string CloudProjectGuid { get; set; }
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }
        /// <summary>
        /// JobId and UserId are non-nullable ints, so an unset value is 0 rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "job_id")]
        public int JobId { get; set; }
        [JsonProperty(PropertyName = "package_ids")]
        public string PackageIds { get; set; }
        [JsonProperty(PropertyName = "revit_file_path")]
        public string RevitFilePath { get; set; }
        [JsonProperty(PropertyName = "user_id")]
        public int UserId { get; set; }

        public static ForgeModel PostOne(string route, ForgeModel_Postable forgeModel_Postable, RestClient client)
        {
            ForgeModel response = ClientHelper.PostOne<ForgeModel_Postable, ForgeModel>(route, forgeModel_Postable, client: client);

            return response;
        }
        public static Task PostOneAsync(string route, ForgeModel_Postable forgeModel_Postable, RestClient client)
        {
            return ClientHelper.PostOneAsync(route, forgeModel_Postable, client: client);
        }
    }
}
