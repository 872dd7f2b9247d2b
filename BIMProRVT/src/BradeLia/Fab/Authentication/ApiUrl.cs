using System;

namespace BradeLia.Fab.Authentication
{
    /// <summary>
    /// The web API servers the client may sign in to. Each address is a setting, read from the
    /// environment variable BRADELIA_API_URL_DEV, _STAGING or _PRODUCTION when the add-in loads;
    /// an address that is not set points at this machine.
    /// </summary>
    internal static class ApiUrl
    {
        public static readonly Uri Dev = read("DEV", "http://localhost:50003/");

        public static readonly Uri Staging = read("STAGING", "http://localhost:50002/");

        public static readonly Uri Production = read("PRODUCTION", "http://localhost:50001/");

        private static Uri read(string name, string localAddress)
        {
            var setting = Environment.GetEnvironmentVariable("BRADELIA_API_URL_" + name);
            return Uri.TryCreate(setting, UriKind.Absolute, out var address) ? address : new Uri(localAddress);
        }
    }
}
