/*
 * Accumulates clash counts by severity for an analytics log entry, with the JSON keys fixed by the
 * attributes.
 */
using System.Collections.Generic;
using ClashDetection.UI.Utils;
using Newtonsoft.Json;

namespace ClashDetection.Revit.Logs
{
  internal class ClashTestInfo
  {
    [JsonProperty("Status")] internal string Status { get; set; }

    [JsonProperty("Error")] internal string Error { get; set; }

    [JsonProperty("Count of Clashes with specific Severity")]
    internal Dictionary<string, int> SeverityCount { get; set; }

    [JsonProperty("Total Count of Clashes")]
    internal int TotalClashesCount { get; set; }

    [JsonProperty("Total Time")] internal string TotalTime { get; set; }

    internal ClashTestInfo()
    {
      Status = string.Empty;
      Error = string.Empty;
      TotalTime = "0";
      // All three keys exist from the start, so AddInfo can increment without checking for them.
      SeverityCount = new Dictionary<string, int> { { "Minor", 0 }, { "Warning", 0 }, { "Critical", 0 } };
      TotalClashesCount = 0;
    }

    internal void AddInfo(ClashSeverity severity)
    {
      // Any severity other than Critical or Warning counts as Minor; for example Critical,
      // Critical, Warning gives Critical 2, Warning 1, Minor 0 and a total of 3.
      if (severity == ClashSeverity.Critical)
        SeverityCount["Critical"]++;
      else if (severity == ClashSeverity.Warning)
        SeverityCount["Warning"]++;
      else
        SeverityCount["Minor"]++;

      TotalClashesCount++;
    }
  }
}
