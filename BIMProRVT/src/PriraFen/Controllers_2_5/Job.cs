/*
 * Models a job record exchanged as JSON with the cloud API, and fetches or creates jobs through
 * static helpers that all use the singleton BradeLiaFabRestClient client. Json.NET maps each
 * property to the snake_case key named in its JsonProperty attribute, and Id and FlowId also carry
 * IgnoreOnPostConverter. Equality and hashing rest only on Id, so two job objects read in separate
 * calls compare equal when their Ids match.
 */
using Newtonsoft.Json;
using BradeLia.Fab.Authentication;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// Provides properties and functionality for a <see cref="Job"/>
    ///  on the cloud API.
    /// </summary>
    public class Job : IEquatable<Job>, IEqualityComparer<Job>
    {
        /// <summary>
        /// Id is the only key used by Equals and GetHashCode below, so every job whose Id is null
        /// counts as equal to every other such job.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "job_name")]
        public string JobName { get; set; }

        [JsonProperty(PropertyName = "job_number")]
        public string JobNumber { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "address")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "zip")]
        public string Zip { get; set; }

        /// <summary>
        /// Latitude and Longitude are strings here, unlike the nullable doubles that Package uses
        /// for the same keys.
        /// </summary>
        [JsonProperty(PropertyName = "latitude")]
        public string Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude")]
        public string Longitude { get; set; }

        [JsonProperty(PropertyName = "budget_hours")]
        public double? BudgetHours { get; set; }

        /// <summary>
        /// FlowId carries the same converter as Id, whereas Package's WorkFlowId has no converter.
        /// </summary>
        [JsonProperty(PropertyName = "flow_id")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? FlowId { get; set; }

        /// <summary>
        /// The package drafting packages of this job are made under; null when the job has none.
        /// </summary>
        [JsonProperty(PropertyName = "master_package")]
        public MasterPackage MasterPackage { get; set; }

        /// <summary>
        /// The job's cart; the packages of the job carry the same cart.
        /// </summary>
        [JsonProperty(PropertyName = "job_cart")]
        public string JobCart { get; set; }

        /// <summary>
        /// Calls /api/jobs with no filter parameters.
        /// </summary>
        public static List<Job> GetMany()
            => ClientHelper.GetMany<Job>(route: "/api/jobs",
                                               client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// The ids are comma-joined into the path, so ids 3 and 7 give /api/jobs/3,7, and no ids
        /// leave the route as /api/jobs/ with a trailing slash.
        /// </summary>
        public static List<Job> GetMany(params int[] ids)
            => ClientHelper.GetMany<Job>(route: $"/api/jobs/{String.Join(",", ids)}",
                                               client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Reuses the list fetch on the single-id route and takes its first entry, so the result is
        /// null when no job comes back.
        /// </summary>
        public static Job GetOne(int id)
            => ClientHelper.GetMany<Job>(route: $"/api/jobs/{id}",
                                               client: BradeLiaFabRestClient.Instance.Client).FirstOrDefault();

        /// <summary>
        /// Delegates to IPostableSet&lt;Job&gt;.PostOne on /api/jobs with the singleton client.
        /// </summary>
        public new static Job PostOne(Job job)
            => IPostableSet<Job>.PostOne("/api/jobs",
                                         job,
                                         BradeLiaFabRestClient.Instance.Client);

        #region Equality Comparison Methods

        public override bool Equals(object obj)
        {
            return Equals(obj as Job);
        }

        public bool Equals(Job other)
        {
            // Compares the nullable Ids with lifted equality, so two null Ids count as equal,
            // while a null Id and a set Id differ.
            return other != null &&
                   Id == other.Id;
        }

        public bool Equals(Job x, Job y)
        {
            // Job declares no == operator, so this compares references, not Ids.
            return x == y;
        }

        public override int GetHashCode()
        {
            // A null Id hashes to 0, giving 2108858624, and Id 5 gives 2108858629. In unchecked
            // arithmetic the sum wraps, so Id 50000000 yields -2136108672.
            return 2108858624 + Id.GetHashCode();
        }

        public int GetHashCode(Job obj)
        {
            // obj must not be null, because it is dereferenced directly.
            return obj.GetHashCode();
        }

        public override string ToString()
        {
            // Returns JobName, which may be null.
            return JobName;
        }
        #endregion
    }
}
