/*
 * Describes one release of a host platform as a JSON object with the fields active, version_string
 * and id. It also keeps a fixed set of Revit and FabCADMep releases as static instances, each
 * built by the private constructor.
 */
using Newtonsoft.Json;

namespace BradeLia.Fab.Authentication
{
    public class PlatformVersion
    {
        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "version_string")]
        public string VersionString { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        /// <summary>
        /// Chains to the empty constructor, then sets Id and joins platform and year with one
        /// space, so (9, "Revit", "2023") gives Id 9 and "Revit 2023". Active stays false.
        /// </summary>
        private PlatformVersion(int id, string platform, string platformYear) : this()
        {
            Id = id;
            VersionString = $"{platform} {platformYear}";
        }
        private PlatformVersion()
        {
        }

        /// <summary>
        /// Ids do not follow year order across platforms: Revit 2019–2022 take 1–4, FabCADMep
        /// 2019–2022 take 5–8, and later Revit releases take 9, 10, 11 and 15.
        /// </summary>
        internal static readonly PlatformVersion Revit_2019 = new PlatformVersion(1, "Revit", "2019");
        internal static readonly PlatformVersion Revit_2020 = new PlatformVersion(2, "Revit", "2020");
        internal static readonly PlatformVersion Revit_2021 = new PlatformVersion(3, "Revit", "2021");
        internal static readonly PlatformVersion Revit_2022 = new PlatformVersion(4, "Revit", "2022");
        internal static readonly PlatformVersion Revit_2023 = new PlatformVersion(9, "Revit", "2023");
        internal static readonly PlatformVersion Revit_2024 = new PlatformVersion(10, "Revit", "2024");
        internal static readonly PlatformVersion Revit_2025 = new PlatformVersion(11, "Revit", "2025");
        internal static readonly PlatformVersion Revit_2026 = new PlatformVersion(15, "Revit", "2026");
        internal static readonly PlatformVersion FabCADmep_2019 = new PlatformVersion(5, "FabCADMep", "2019");
        internal static readonly PlatformVersion FabCADmep_2020 = new PlatformVersion(6, "FabCADMep", "2020");
        internal static readonly PlatformVersion FabCADmep_2021 = new PlatformVersion(7, "FabCADMep", "2021");
        internal static readonly PlatformVersion FabCADmep_2022 = new PlatformVersion(8, "FabCADMep", "2022");
    }
}
