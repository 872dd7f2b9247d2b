/*
 * Holds one clash rule as a JSON record whose keys are the display names in the JsonProperty
 * attributes, so Newtonsoft.Json writes keys such as "Categories A" instead of the property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ClashDetection.Revit.Logs
{
    internal class ClashRuleInfo
    {
        [JsonProperty("Clash Test Name")] internal string TestName { get; set; }
        [JsonProperty("Categories A")] internal HashSet<string> SourceCategories { get; set; }
        [JsonProperty("Categories B")] internal HashSet<string> TargetCategories { get; set; }
        [JsonProperty("Critical Severity")] internal string CriticalSeverity { get; set; }
        [JsonProperty("Minor Severity")] internal string MinorSeverity { get; set; }
        [JsonProperty("Included Model Names")] internal HashSet<string> IncludedModelNames { get; set; }
        
        /// <summary>
        /// The three name sets start empty, and as HashSets they hold each category or model name
        /// at most once.
        /// </summary>
        internal ClashRuleInfo()
        {
            SourceCategories = new HashSet<string>();
            TargetCategories = new HashSet<string>();
            IncludedModelNames = new HashSet<string>();
        }
    }
}
