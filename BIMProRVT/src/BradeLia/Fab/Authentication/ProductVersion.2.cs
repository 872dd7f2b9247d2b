/*
 * Models one entry of the server's version-check response and asks the server which product
 * releases exist for the running add-in. GetLatestProducts maps the Revit year to a
 * PlatformVersion and sends the assembly version and a build date through GetMany. It keeps only
 * releases flagged for notification, newest first. GetMany can drop entries whose version equals
 * the user's, using the numeric comparison in VersionsAreEqual. Requests go through the shared
 * BradeLiaFabRestClient.Client, so they carry whatever authentication that client currently holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BradeLia.Common.Interfaces;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
    public class ProductVersion
    {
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
            get
            {
                // A blank message is replaced by a default text, which is then stored, so later
                // reads return it too.
                if (string.IsNullOrWhiteSpace(_message))
                    _message = "Check Downloads page for new version.";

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

        /// <summary>
        /// Same query as GetMany, but for a single result; platformVersion must not be null, since
        /// its Id is read while the parameters are built.
        /// </summary>
        public static ProductVersion GetOne(string userVersion, DateTime buildDate, Product product, PlatformVersion platformVersion) =>
            ClientHelper.GetOne<ProductVersion>(
                "/api/version-check",
                queryParameters: new Dictionary<string, string>
                {
                    { "user_version", userVersion },
                    { "product_id", product.Id.ToString() },
                    { "platform_version_id", platformVersion.Id.ToString() },
                    { "build_date", buildDate.AsUnix().ToString() }
                },
                client: BradeLiaFabRestClient.Instance.Client
                );

        public static List<ProductVersion> GetMany(string userVersion, DateTime buildDate, Product product, PlatformVersion platformVersion, bool ignoreCurrentVersion = true)
        {
            var result = ClientHelper.GetMany<ProductVersion>(
                "/api/version-check",
                queryParameters: new Dictionary<string, string>
                {
                    { "user_version", userVersion },
                    { "product_id", product.Id.ToString() },
                    { "platform_version_id", platformVersion.Id.ToString() },
                    { "build_date", buildDate.AsUnix().ToString() }
                },
                client: BradeLiaFabRestClient.Instance.Client
               );

            // With ignoreCurrentVersion false, the server's list is returned unfiltered.
            if (!ignoreCurrentVersion)
                return result;

            return result.Where(p => !VersionsAreEqual(userVersion, p.Version)).ToList();
        }

        /// <summary>
        /// Compares numerically, part by part: "1.02" equals "1.2", but "1.2" and "1.2.0" differ
        /// because their part counts differ.
        /// </summary>
        internal static bool VersionsAreEqual(string version, string other)
        {
            var versionParts = ParseVersionParts(version);
            var otherParts = ParseVersionParts(other);

            var partsLengthEqual = versionParts.Count == otherParts.Count;
            var partsEqual = true;

            if (partsLengthEqual)
            {
                for (int i = 0; i < versionParts.Count; i++)
                {
                    if (versionParts[i] != otherParts[i])
                    {
                        partsEqual = false;
                        break;
                    }
                }
            }

            return partsLengthEqual && partsEqual;
        }

        /// <summary>
        /// An unknown year leaves revitVersion null, so GetMany throws; that, like any failed
        /// request, is logged and the method returns an empty list.
        /// </summary>
        public static List<ProductVersion> GetLatestProducts(Version assemblyVersion, string RevitVersionNumber)
        {
            List<ProductVersion> _productVersions = new List<ProductVersion>();
            try
            {
                PlatformVersion revitVersion = null;

                switch (RevitVersionNumber)
                {
                    case "2019":
                        revitVersion = PlatformVersion.Revit_2019;
                        break;
                    case "2020":
                        revitVersion = PlatformVersion.Revit_2020;
                        break;
                    case "2021":
                        revitVersion = PlatformVersion.Revit_2021;
                        break;
                    case "2022":
                        revitVersion = PlatformVersion.Revit_2022;
                        break;
                    case "2023":
                        revitVersion = PlatformVersion.Revit_2023;
                        break;
                    case "2024":
                        revitVersion = PlatformVersion.Revit_2024;
                        break;
                    case "2025":
                        revitVersion = PlatformVersion.Revit_2025;
                        break;
                    case "2026":
                        revitVersion = PlatformVersion.Revit_2026;
                        break;
                }

                // The last access time of the executing assembly's file is sent as build_date; an
                // empty Location makes FileInfo throw, which lands in the catch.
                var fi = new FileInfo(Assembly.GetExecutingAssembly()?.Location ?? string.Empty);
                var buildDate = fi?.LastAccessTimeUtc ?? DateTime.MinValue;
                var versions = ProductVersion.GetMany(
                    assemblyVersion.ToString(),
                    buildDate,
                    Product.BIMPro_BRADELIA,
                    revitVersion);
                _productVersions = versions;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            // Entries whose NotifyUpdate is null or false are dropped, and the rest are sorted by
            // release date, newest first.
            _productVersions = _productVersions
                .Where(p => p.NotifyUpdate.GetValueOrDefault())
                .OrderByDescending(p => p.ReleaseDate)
                .ToList();

            return _productVersions;
        }

        /// <summary>
        /// Empty segments are skipped and non-numeric ones count as 0, so "1..2" gives [1,2] and
        /// "1.a" equals "1.0"; a null string throws.
        /// </summary>
        private static List<int> ParseVersionParts(string versionString) =>
            versionString.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p =>
                {
                    var success = int.TryParse(p, out var val);
                    return success ? val : 0;
                })
                .ToList();
    }
}
