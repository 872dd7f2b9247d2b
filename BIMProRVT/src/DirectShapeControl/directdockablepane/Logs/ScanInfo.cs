/*
 * Tallies scan results for the JSON of LogScanEventHandler: status, issue description and hanger
 * type label each map to a count, fed one hanger at a time during a scan.
 */
namespace DirectShapeControl.DirectDockablePane.Logs
{
    using DirectShapeControl.Model.Enums;
    using BradeLia.Net.Extensions.Primitives;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    internal class ScanInfo
    {
        [JsonProperty("Hangers Scanned")]
        public Dictionary<string, int> HangersScanned { get; set; }

        [JsonProperty("Total Hangers Scanned")]
        public int TotalHangersScanned { get; set; }

        [JsonProperty("Status")]
        public Dictionary<string, int> Status { get; set; }

        [JsonProperty("Issues")]
        public Dictionary<string, int> Issues { get; set; }

        public ScanInfo()
        {
            Status = new Dictionary<string, int>();
            Issues = new Dictionary<string, int>();
            HangersScanned = new Dictionary<string, int>();
            TotalHangersScanned = 0;
        }

        public void AddInfo(HangerIssue hangerIssue)
        {
            // Every issue counts toward Status through GetStatus, but only a non-default enum
            // value is also counted under Issues by its description.
            AddInfo(Status, hangerIssue.GetStatus());
            if (hangerIssue != default(HangerIssue))
            {
                AddInfo(Issues, hangerIssue.GetDescription());
            }
        }

        public void AddInfo(string hangerType)
        {
            AddInfo(HangersScanned, hangerType);
            // Each call counts one hanger, so TotalHangersScanned always equals the sum of the
            // HangersScanned values.
            TotalHangersScanned++;
        }

        private void AddInfo(Dictionary<string, int> keyValues, string key)
        {
            // A missing key is inserted at zero and then incremented, so its first occurrence
            // gives a count of 1.
            if (!keyValues.ContainsKey(key))
            {
                keyValues.Add(key, 0);
            }
            keyValues[key]++;
        }
    }
}
