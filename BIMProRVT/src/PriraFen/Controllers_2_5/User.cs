/*
 * Maps a user record from the fab REST API onto a Json.NET object, with every JSON key bound
 * explicitly by JsonProperty. It fetches users through ClientHelper.GetMany on the shared
 * BradeLiaFabRestClient client. Every numeric field is nullable, so a JSON null deserializes to
 * null instead of failing. GetOne is built on the id-list overload of GetMany, which puts the
 * requested ids into the URL path rather than the query string.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class User
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "created")]
        public string Created { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        public string Deleted { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "employee_number")]
        public string EmployeeNumber { get; set; }

        [JsonProperty(PropertyName = "welder_id")]
        public string WelderId { get; set; }

        [JsonProperty(PropertyName = "group_id")]
        public int? GroupId { get; set; }

        [JsonProperty(PropertyName = "hidden")]
        public int? Hidden { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public int? IsActive { get; set; }

        [JsonProperty(PropertyName = "first_name")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "labor_rate")]
        public double? LaborRate { get; set; }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "last_updated")]
        public int? LastUpdated { get; set; }

        [JsonProperty(PropertyName = "notification_frequency")]
        public int? NotificationFrequency { get; set; }

        [JsonProperty(PropertyName = "pass_change")]
        public int? PassChange { get; set; }

        [JsonProperty(PropertyName = "phone_number")]
        public string PhoneNumber { get; set; }

        [JsonProperty(PropertyName = "profile_photo")]
        public string ProfilePhoto { get; set; }

        [JsonProperty(PropertyName = "role_id")]
        public int? RoleId { get; set; }

        [JsonProperty(PropertyName = "shift_type")]
        public int? ShiftType { get; set; }

        [JsonProperty(PropertyName = "tier_id")]
        public int? TierId { get; set; }

        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "user_shifts")]
        public int? UserShifts { get; set; }

        [JsonProperty(PropertyName = "has_pin")]
        public int? HasPin { get; set; }

        [JsonProperty(PropertyName = "eula_version")]
        public double? EulaVersion { get; set; }

        /// <summary>
        /// Requests the whole collection at /api/users and passes no query dictionary.
        /// </summary>
        public static List<User> GetMany()
        {
            var users = ClientHelper.GetMany<User>(string.Format("/api/users"), null, null, null, BradeLiaFabRestClient.Instance.Client);

            return users;
        }

        /// <summary>
        /// Builds the path from the distinct ids joined by commas, so ids [3, 5, 3] request
        /// /api/users/3,5. An empty list requests /api/users/ with a trailing slash, and a null
        /// list throws ArgumentNullException from Distinct. The query dictionary starts empty, so
        /// the Where filter and ToDictionary leave it empty.
        /// </summary>
        public static List<User> GetMany(List<int> ids)
        {
            var users = ClientHelper.GetMany<User>(string.Format("/api/users/" + string.Join(",", ids.Distinct())),
                                                                 null,
                                                                 new Dictionary<string, string>().Where(p => p.Value != null && p.Value != null)
                                                                                                 .ToDictionary(p => p.Key, p => p.Value),
                                                                 null,
                                                                 BradeLiaFabRestClient.Instance.Client);

            return users;
        }

        /// <summary>
        /// Wraps id in a one-element list and returns the first user from that request. It returns
        /// null when the request yields null or an empty list.
        /// </summary>
        public static User GetOne(int id)
        {
            var users = GetMany(new List<int>{ id });

            if (users == null) return null;

            return users.FirstOrDefault();
        }
    }
}
