/*
 * Holds one shared, mutable set of login details describing the running application. Every
 * Instance call overwrites these details before returning them, and Serialize turns them into JSON
 * with snake_case names.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
    public class LoginData
    {
        private static LoginData _instance = new LoginData();
        [JsonProperty("application")]
        public string Application { get; set; }

        [JsonProperty("version_number")]
        public string VersionNumber { get; set; }

        [JsonProperty("application_version")]
        public string ApplicationVersion { get; set; }

        public static LoginData Instance(LoginApplication loginApplication)
        {
            InitializeApplication(loginApplication);
            return _instance;
        }

        internal static void InitializeApplication(LoginApplication loginApplication)
        {
            // The version comes from the assembly of the method that called InitializeApplication,
            // or is empty when that has none.
            Initialize(
                System.Reflection.Assembly.GetCallingAssembly()?.GetName()?.Version?.ToString() ?? string.Empty, 
                loginApplication.GetDescription(),
                new List<string> { " FP v2.5" }
            );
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
