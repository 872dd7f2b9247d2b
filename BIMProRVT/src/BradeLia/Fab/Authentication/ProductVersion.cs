/*
 * Asks the version-check endpoint which releases exist for a product on a host platform, then
 * filters them for update notices. GetLatestProducts maps a Revit year to a PlatformVersion and
 * sends the assembly version and file date through GetMany. It then keeps only releases flagged
 * for notification, newest first. GetMany drops releases whose version equals the caller's,
 * comparing the parts as integers. Requests go through ClientHelper with the shared client held by
 * BradeLiaFabRestClient, so they use whatever base URL and credentials that client currently has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
    public class ProductVersion
    {
        private const string URL_PATH = "/api/version-check";

        private string _message;

        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "created_on")]
        public int? CreatedOn { get; set; }

        [JsonProperty(PropertyName = "download_url")]
        public string DownloadUrl { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "is_critical")]
        public bool? IsCritical { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message
        {
            // The getter replaces a blank or missing message with a default and stores it, so
            // later reads and serialization see the default too.
            get
            {
                if (string.IsNullOrWhiteSpace(_message))
                {
                    _message = "Check Downloads page for new version.";
                }

                return _message;
            }
            set => _message = value;
        }

        [JsonProperty(PropertyName = "message_critical")]
        public string MessageCritical { get; set; }

        [JsonProperty(PropertyName = "notify_update")]
        public bool? NotifyUpdate { get; set; }

        [JsonProperty(PropertyName = "platform_version_id")]
        public int? PlatformVersionId { get; set; }

        [JsonProperty(PropertyName = "product_id")]
        public int? ProductId { get; set; }

        /// <summary>
        /// Exposes ReleaseDate as a Unix number in JSON, converting in both directions with AsUnix
        /// and AsDateTime.
        /// </summary>
        [JsonProperty(PropertyName = "release_date")]
        public int ReleaseDateUnix
        {
            get => ReleaseDate.AsUnix();
            set => ReleaseDate = value.AsDateTime();
        }

        internal DateTime ReleaseDate { get; set; }

        [JsonProperty(PropertyName = "release_notes_url")]
        public string ReleaseNotesUrl { get; set; }

        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }

        public static ProductVersion GetOne(string userVersion, DateTime buildDate, Product product,
            PlatformVersion platformVersion)
        {
            // A null platform Id becomes an empty string here, while a null platformVersion
            // throws.
            var queryParams = new Dictionary<string, string>()
            {
                { "user_version", userVersion },
                { "product_id", product.Id.ToString() },
                { "platform_version_id", platformVersion.Id.ToString() },
                { "build_date", buildDate.AsUnix().ToString() }
            };

            // Returns whatever ClientHelper.GetOne yields for the query; unlike GetMany, no
            // filtering is applied here.
            var productVersion = ClientHelper.GetOne<ProductVersion>(URL_PATH, parameters: queryParams,
                client: BradeLiaFabRestClient.Instance.Client);

            return productVersion;
        }

        public static List<ProductVersion> GetMany(string userVersion, DateTime buildDate, Product product, PlatformVersion platformVersion, bool ignoreCurrentVersion = true)
        {
            var queryParams = new Dictionary<string, string>()
            {
                { "user_version", userVersion },
                { "product_id", product.Id.ToString() },
                { "platform_version_id", platformVersion.Id.ToString() },
                { "build_date", buildDate.AsUnix().ToString() }
            };
            
            var productVersions = ClientHelper.GetMany<ProductVersion>(URL_PATH, parameters: queryParams,
                client: BradeLiaFabRestClient.Instance.Client);

            // With ignoreCurrentVersion false, the server list is returned unchanged.
            if (!ignoreCurrentVersion)
            {
                return productVersions;
            }

            // Keeps only releases whose version differs from userVersion; a release with a null
            // Version throws, because parsing splits it.
            return productVersions.Where(p => !VersionsAreEqual(userVersion, p.Version)).ToList();

        }
        
        /// <summary>
        /// Versions are equal only when both have the same number of parts and each part matches as
        /// an integer. "1.02" equals "1.2" and "1.2" does not equal "1.2.0". "1.x" equals "1.0"
        /// because parts that cannot be parsed count as 0.
        /// </summary>
        internal static bool VersionsAreEqual(string version, string other)
        {
            var versionNumbers = ParseVersionParts(version);
            var otherNumbers = ParseVersionParts(other);

            var totalNumbers = versionNumbers.Count == otherNumbers.Count;
            var equalNumbers = true;

            if (totalNumbers)
            {
                for (int i = 0; i < versionNumbers.Count; i++)
                {
                    if (versionNumbers[i] != otherNumbers[i])
                    {
                        equalNumbers = false;
                        break;
                    }
                }
            }

            return totalNumbers && equalNumbers;
        }
        
        public static List<ProductVersion> GetLatestProducts(Version assemblyVersion, string RevitVersionNumber)
        {
            var latestProducts = new List<ProductVersion>();
            try
            {
                PlatformVersion platformVersion = null;
                // A year outside 2019 to 2026 leaves platformVersion null, so GetMany throws; the
                // error is logged and an empty list is returned.
                switch (RevitVersionNumber)
                {
                    case "2019":
                        platformVersion = PlatformVersion.Revit_2019;
                        break;
                    case "2020":
                        platformVersion = PlatformVersion.Revit_2020;
                        break;
                    case "2021":
                        platformVersion = PlatformVersion.Revit_2021;
                        break;
                    case "2022":
                        platformVersion = PlatformVersion.Revit_2022;
                        break;
                    case "2023":
                        platformVersion = PlatformVersion.Revit_2023;
                        break;
                    case "2024":
                        platformVersion = PlatformVersion.Revit_2024;
                        break;
                    case "2025":
                        platformVersion = PlatformVersion.Revit_2025;
                        break;
                    case "2026":
                        platformVersion = PlatformVersion.Revit_2026;
                        break;
                }

                // The date sent as build_date is the last access time of the executing assembly's
                // file.
                var assemblyBuildDate = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly()?.Location ?? string.Empty)?.LastAccessTimeUtc ?? DateTime.MinValue;

                // Product.BIMPro_BRADELIA is always the product queried, whichever caller asks.
                latestProducts = GetMany(assemblyVersion.ToString(), assemblyBuildDate, Product.BIMPro_BRADELIA, platformVersion);

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            // only notify users of activated updates
            latestProducts = latestProducts
                .Where(p => p.NotifyUpdate.GetValueOrDefault())
                .OrderByDescending(p => p.ReleaseDate)
                .ToList();

            // The result lists the newest release first, and it is empty after any error.
            return latestProducts;
        }

        private static List<int> ParseVersionParts(string versionString)
        {
            char delimiter = '.';

            // Empty parts are dropped, so "1..2" gives [1, 2]; a null string throws.
            var parts = versionString.Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p =>
                {
                    if (int.TryParse(p, out int intPart))
                    {
                        return intPart;
                    }

                    return 0;
                })
                .ToList();

            return parts;
        }
    }
}
