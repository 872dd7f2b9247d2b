/*
 * Models a fabrication package read from and written to the cloud API, with static helpers that
 * fetch, create, update and remove packages over the singleton BradeLiaFabRestClient client. Most
 * properties carry IgnoreOnPostConverter. The rest use default Json.NET handling: the job id,
 * name, number, description, due date, budget hours, workflow id, area, the job-site address
 * fields and the cart. Several job-site fields pair a readable property, written under a short key
 * such as address, with a setter-only twin that takes the job_site_ key from responses into the
 * same value. Equality and hashing rest only on Id, as in Job.
 */
using BradeLia.Fab.Authentication;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// Provides properties and functionality for a <see cref="Package"/>
    ///  on the cloud API.
    /// </summary>
    public class Package : IEqualityComparer<Package>, IEquatable<Package>
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Id { get; set; }

        /// <summary>
        /// JobId links the package to a Job, and GetMany and GetManyArchived filter on the same
        /// value through the job_ids parameter.
        /// </summary>
        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "job_counter")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? JobCounter { get; set; }

        [JsonProperty(PropertyName = "job_name")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string JobName { get; set; }

        [JsonProperty(PropertyName = "job_number")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string JobNumber { get; set; }

        [JsonProperty(PropertyName = "job_generic")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? JobGeneric { get; set; }

        [JsonProperty(PropertyName = "package_name")]
        public string PackageName { get; set; }

        [JsonProperty(PropertyName = "number")]
        public string Number { get; set; }

        [JsonProperty(PropertyName = "priority")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Priority { get; set; }

        [JsonProperty(PropertyName = "priority_level")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? PriorityLevel { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// DueDate is only a view of DueDateTime: reading formats the stored DateTime with
        /// ToApiDateFormat and writing parses it with FromApiDateFormat, so the string keeps no
        /// state of its own.
        /// </summary>
        [JsonProperty(PropertyName = "due_date")]
        public string DueDate
        {
            get => DueDateTime.ToApiDateFormat();
            set => this.DueDateTime = value.FromApiDateFormat();
        }

        /// <summary>
        /// Json.NET skips this property because it is internal and has no JsonProperty. It is a
        /// non-nullable DateTime, so a package whose due date was never set still emits the
        /// formatted default(DateTime) under due_date.
        /// </summary>
        internal DateTime DueDateTime { get; set; }

        /// <summary>
        /// This value is not tied to DueDateTime, so setting either one leaves the other unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "due_date_unix")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? DueDateUnix { get; set; }

        [JsonProperty(PropertyName = "budget_hours")]
        public double? BudgetHours { get; set; }
        
        [JsonProperty(PropertyName = "archived")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Archived { get; set; }

        [JsonProperty(PropertyName = "archived_by")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? ArchivedBy { get; set; }

        [JsonProperty(PropertyName = "archived_on")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string ArchivedOn { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Deleted { get; set; }

        [JsonProperty(PropertyName = "deleted_by")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? DeletedBy { get; set; }

        [JsonProperty(PropertyName = "deleted_on")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string DeletedOn { get; set; }

        [JsonProperty(PropertyName = "fp_budget")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? FpBudget { get; set; }

        /// <summary>
        /// Unlike most fields here, WorkFlowId has no IgnoreOnPostConverter, so default Json.NET
        /// handling applies to it when the package is posted.
        /// </summary>
        [JsonProperty(PropertyName = "work_flow_id")]
        public int? WorkFlowId { get; set; }

        [JsonProperty(PropertyName = "sort_id")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? SortId { get; set; }

        [JsonProperty(PropertyName = "percent_complete")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? PercentComplete { get; set; }

        [JsonProperty(PropertyName = "est_time_left")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? EstTimeLeft { get; set; }

        [JsonProperty(PropertyName = "hours_ahead_behind")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? HoursAheadBehind { get; set; }

        [JsonProperty(PropertyName = "active")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Active { get; set; }

        [JsonProperty(PropertyName = "created_by")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? CreatedBy { get; set; }

        [JsonProperty(PropertyName = "created_on")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string CreatedOn { get; set; }

        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }

        [JsonProperty(PropertyName = "heat_numbers_required")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? HeatNumbersRequired { get; set; }

        [JsonProperty(PropertyName = "hold_points_required")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? HoldPointsRequired { get; set; }

        /// <summary>
        /// Serialized under address, and also filled from responses through JobSiteAddressResponse
        /// just below.
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        public string JobSiteAddress { get; set; }

        /// <summary>
        /// This property has no getter, so Json.NET never writes it, and a response key
        /// job_site_address lands in JobSiteAddress. When a payload has both address and
        /// job_site_address, whichever key Json.NET reads last decides the value.
        /// </summary>
        [JsonProperty(PropertyName = "job_site_address")]
        public string JobSiteAddressResponse { set => JobSiteAddress = value; }

        [JsonProperty(PropertyName = "city")]
        public string JobSiteCity { get; set; }

        /// <summary>
        /// Same pattern for the city: job_site_city from a response fills JobSiteCity, which is
        /// written back out as city.
        /// </summary>
        [JsonProperty(PropertyName = "job_site_city")]
        public string JobSiteCityResponse { set => JobSiteCity = value; }

        [JsonProperty(PropertyName = "state")]
        public string JobSiteState { get; set; }

        /// <summary>
        /// Same pattern for the state: job_site_state fills JobSiteState, which serializes as
        /// state.
        /// </summary>
        [JsonProperty(PropertyName = "job_site_state")]
        public string JobSiteStateResponse { set => JobSiteState = value; }

        [JsonProperty(PropertyName = "zip")]
        public string JobSiteZip { get; set; }

        /// <summary>
        /// Same pattern for the zip: job_site_zip fills JobSiteZip, which serializes as zip.
        /// </summary>
        [JsonProperty(PropertyName = "job_site_zip")]
        public string JobSiteZipResponse { set => JobSiteZip = value; }

        [JsonProperty(PropertyName = "country")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string JobSiteCountry { get; set; }

        /// <summary>
        /// The coordinates are numeric here, while Job keeps its coordinates as strings.
        /// </summary>
        [JsonProperty(PropertyName = "latitude")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? Latitude { get; set; }

        [JsonProperty(PropertyName = "longitude")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? Longitude { get; set; }

        [JsonProperty(PropertyName = "drawing_count")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? DrawingCount { get; set; }

        [JsonProperty(PropertyName = "generic")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? Generic { get; set; }
        
        [JsonProperty(PropertyName = "prod_time")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? ProdTime { get; set; }

        [JsonProperty(PropertyName = "cost_time")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public double? CostTime { get; set; }

        [JsonProperty(PropertyName = "package_status")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string PackageStatus { get; set; }

        [JsonProperty(PropertyName = "package_map")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string PackageMap { get; set; }

        [JsonProperty(PropertyName = "on_hold")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? OnHold { get; set; }

        [JsonProperty(PropertyName = "cuts_remaining")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? CutsRemaining { get; set; }

        [JsonProperty(PropertyName = "joints_remaining")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? JointsRemaining { get; set; }

        [JsonProperty(PropertyName = "materials_remaining")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? MaterialsRemaining { get; set; }

        [JsonProperty(PropertyName = "active_drawings")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? ActiveDrawings { get; set; }

        [JsonProperty(PropertyName = "active_work_items")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? ActiveWorkItems { get; set; }

        [JsonProperty(PropertyName = "origin_id")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? OriginId { get; set; }

        [JsonProperty(PropertyName = "destination_id")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public int? DestinationId { get; set; }

        [JsonProperty(PropertyName = "forge_urn")]
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        public string ForgeUrn { get; set; }

        /// <summary>
        /// The job id is sent as the job_ids parameter to /api/packages, so jobId 12 sends
        /// job_ids=12.
        /// </summary>
        public static List<Package> GetMany(int jobId)
            => ClientHelper.GetMany<Package>(route: "/api/packages",
                                             parameters: new Dictionary<string, string>()
                                                {
                                                    { "job_ids", jobId.ToString() },
                                                },
                                             client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Fetches the archived packages of a single job: the GetMany query filtered on the
        /// archived flag, so they can be appended to the active ones without repeats.
        /// </summary>
        public static List<Package> GetManyArchived(int jobId)
            => ClientHelper.GetMany<Package>(route: "/api/packages",
                                             parameters: new Dictionary<string, string>()
                                                {
                                                    { "job_ids", jobId.ToString() },
                                                    { "archived", "1" },
                                                },
                                             client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Uses the Package/GetOne route to return a single package without having to call the job endpoint
        /// </summary>
        /// <param name="packageId">ID returned from the Package Properties</param>
        public static Package GetOne(int packageId)
            => ClientHelper.GetOne<Package>(route: $"/api/packages/{packageId.ToString()}",
                                            parameters: new Dictionary<string, string>()
                                            {
                                                { "ids", $",{packageId}"},
                                            },
                                            client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Creation goes through Package_Postable on /api/packages with the singleton client, and
        /// the method returns whatever that wrapper returns for the posted package.
        /// </summary>
        public static Package PostOne(Package package)
            => Package_Postable.PostOne(route: "/api/packages",
                                        package,
                                        client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Package_Puttable puts only the package's Id and Area into the request, so changes to any
        /// other property are not sent by this update.
        /// </summary>
        public static Package PutOne(Package package)
            => Package_Puttable.PutOne(route: "/api/packages",
                                       package,
                                       client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Issues ClientHelper.PutOne on /api/packages with the package's Id in the ids parameter,
        /// so Id 42 gives ids=42. The package must be non-null because package.Id is read directly,
        /// and any value PutOne returns is discarded.
        /// </summary>
        public static void DeleteOne(Package package)
            => ClientHelper.PutOne<Package>("/api/packages",
                                            package,
                                            null,
                                            new Dictionary<string, string>() { { "ids", package.Id.ToString() } },
                                            BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// The cart of the package's job, as the job has it.
        /// </summary>
        [JsonProperty(PropertyName = "job_cart")]
        public string JobCart { get; set; }

        /// <summary>
        /// Gives the package the cart of its job when the two differ.
        /// </summary>
        public void EnsureCartInfoMatchesJobCart(Job job)
        {
            // String != is an ordinal, case-sensitive comparison, so a cart that differs only in
            // case is still replaced. The job must be non-null because job.JobCart is read without
            // a guard. After the call, JobCart equals job.JobCart.
            if (JobCart != job.JobCart)
            {
                JobCart = job.JobCart;
            }
        }

        public override String ToString()
        {
            // Returns PackageName, which may be null.
            return PackageName;
        }

        public override bool Equals(object obj)
        {
            Package package = obj as Package;
            // Follows the same rule as Equals(Package), so two null Ids count as equal. The as
            // cast lets instances of Package or a subclass through and makes any other type
            // unequal.
            return package != null && Id == package.Id;
        }

        public override int GetHashCode()
        {
            // Uses the same formula as Job.GetHashCode, so a Job and a Package with the same Id
            // share a hash code even though they never compare equal.
            return 2108858624 + Id.GetHashCode();
        }

        public bool Equals(Package x, Package y)
        {
            // Package declares no == operator, so this compares references, unlike the Id test in
            // Equals(Package).
            return x == y;
        }

        public int GetHashCode(Package obj)
        {
            // obj must not be null, because it is dereferenced directly.
            return obj.GetHashCode();
        }

        public bool Equals(Package other)
        {
            // other != null is a reference check here, and equality then rests on lifted
            // comparison of the nullable Ids.
            return other != null &&
                   Id == other.Id;
        }
    }
}
