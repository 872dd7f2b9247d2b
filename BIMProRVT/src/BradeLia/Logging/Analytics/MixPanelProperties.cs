/*
 * Exposes a LogEvent as the property set of a MixPanel event. Every property is computed on read
 * from the wrapped event or the current rest client, so values are taken when the object is
 * serialized. A missing event or command yields null rather than an exception.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Analytics.DataDog;
using BradeLia.Logging.Commands;

namespace BradeLia.Logging.Analytics
{
    public class MixPanelProperties
    {

        [JsonProperty("token")]
        public string Token => "YOUR_MIXPANEL_TOKEN";

        [JsonProperty("environment")]
        public string Environment => _logEvent?.dd_environment;

        /// <summary>
        /// Uses the logged-in user name, or else a GUID made once and shared by every instance in
        /// the process, so all anonymous events from one run share one id.
        /// </summary>
        [JsonProperty("distinct_id")]
        public string DistinctId => BradeLiaFabRestClient.Instance?.UserName ?? _sessionId.ToString();

        [JsonProperty("product")]
        public string Product => _logEvent?.Command?.Product;

        [JsonProperty("category")]
        public string SubGroup => _logEvent?.Command?.SubGroup;

        [JsonProperty("quantity")]
        public int? Quantity => _logEvent?.Results?.SuccessCount;

        /// <summary>
        /// Zero when the event or its results are missing.
        /// </summary>
        [JsonProperty("duration")]
        public TimeSpan Duration => _logEvent?.Results?.Duration ?? TimeSpan.Zero;

        [JsonProperty("crm_id")]
        public string CRM_Id => BradeLiaFabRestClient.Instance?.ZohoAccountId ?? notAuthenticated;

        [JsonProperty("tenant_id")]
        public string TenantId
        {
            get
            { 
                if (BradeLiaFabRestClient.Instance?.UserName != null)
                {
                    // Drops the part before the first '@' and joins the rest without a separator.
                    // "name@domain" gives "domain", "a@b@c" gives "bc", and a name with no '@'
                    // gives an empty string.
                    return string.Join("", BradeLiaFabRestClient.Instance?.UserName?.Split(new char[] { '@' })?.Skip(1) ?? new[] { "" });
                } 
                return notAuthenticated; 
            }
        }

        [JsonProperty("application")]
        public string Application => "Desktop";

        [JsonProperty("version_number")]
        public string Version => _logEvent?.Version;

        [JsonProperty("user_name")]
        public string UserName => _logEvent?.Token?.UserData?.UserName;

        [JsonProperty("event")]
        public string EventName => _logEvent?.Command?.Name;

        /// <summary>
        /// Name and LocalUsername both carry the Windows login, just as UserName and Email both
        /// carry the token's user name.
        /// </summary>
        [JsonProperty("name")]
        public string Name => _logEvent?.MachineInfo?.WindowsLogin;

        [JsonProperty("email")]
        public string Email => _logEvent?.Token?.UserData?.UserName;

        [JsonProperty("local_username")]
        public string LocalUsername => _logEvent?.MachineInfo?.WindowsLogin;

        [JsonProperty("operating_system")]
        public string OperatingSystem => _logEvent?.MachineInfo?.OSVersion;

        [JsonProperty("machine_name")]
        public string MachineName => _logEvent?.MachineInfo?.MachineName;

        [JsonProperty("model_name")]
        public string ModelName => _logEvent?.Command?.ModelName;

        [JsonProperty("model_info")]
        public ModelInfo ModelInfo => _logEvent?.Command?.ModelInfo;

        [JsonProperty("network_info")]
        public NetworkInfo NetworkInfo => _logEvent?.Command?.NetworkInfo;

        /// <summary>
        /// Null unless the command is a BradeLiaCommand.
        /// </summary>
        [JsonProperty("additional_properties")]
        public Dictionary<string, object> AdditionalProperties => (_logEvent?.Command as BradeLiaCommand)?.AdditionalProperties;

        [JsonProperty("action")]
        public string Action => _logEvent?.Action;
        private LogEvent _logEvent { get; set; }
        private const string notAuthenticated = "Not Authenticated";
        /// <summary>
        /// Static, so it is generated once per process rather than once per event.
        /// </summary>
        private static readonly Guid _sessionId = Guid.NewGuid();

        public MixPanelProperties(LogEvent logEvent)
        {
            _logEvent = logEvent;
        }
    }
}
