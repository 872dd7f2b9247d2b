/*
 * Pairs a clash rule description with the results of one clash test run in a single analytics log
 * entry, under the Clash Rule Info and Clash Test Info keys.
 */
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics;
using Newtonsoft.Json;

namespace ClashDetection.Revit.Logs
{
  internal class LogClashTestEventHandler : LogEventHandler
  {
    [JsonProperty("Clash Rule Info")] internal ClashRuleInfo ClashRuleInfo { get; }
    [JsonProperty("Clash Test Info")]     internal ClashTestInfo ClashTestInfo { get; }

    internal LogClashTestEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product,
        ClashRuleInfo clashRuleInfo,
        ClashTestInfo clashTestInfo, string subGroup = "Clash Detection") : base(name, modelName, modelYear, product,
        subGroup)
    {
      ClashRuleInfo = clashRuleInfo;
      ClashTestInfo = clashTestInfo;
    }
  }
}
