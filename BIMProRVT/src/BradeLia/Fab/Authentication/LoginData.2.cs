/*
 * Holds one shared login payload (application name, version number and a combined version string)
 * that Instance refills on every call and Serialize writes as JSON under the property names below.
 */
using System.Reflection;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
    public class LoginData
    {
        private static LoginData _instance = new LoginData();
        public static LoginData Instance(LoginApplication loginApplication)
        {
            // Every call overwrites the shared fields, so all holders see the most recent caller's
            // values.
            InitializeApplication(loginApplication);
            return _instance;
        }

        [JsonProperty(PropertyName = "application")]
        public string Application { get; set; }

        [JsonProperty(PropertyName = "version_number")]
        public string VersionNumber { get; set; }

        [JsonProperty(PropertyName = "application_version")]
        public string ApplicationVersion { get; set; }

        internal static void InitializeApplication(LoginApplication loginApplication)
        {
            Initialize(Assembly.GetCallingAssembly()?.GetName()?.Version?.ToString() ?? string.Empty, loginApplication.GetDescription(), new List<string>()
            {
                // e.g. Alpha, FP v2.5, H10, v34D.
                " FP v2.5",
            });
        }

        internal static void Initialize(string versionNumber, string application, List<string> versionModifiers)
        {
            _instance.VersionNumber = versionNumber;
            _instance.Application = application;
            _instance.ApplicationVersion = application + " " + versionNumber + " " + string.Join(",", versionModifiers);
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
