/*
 * Builds an analytics log entry describing a clash rule, either from a ready ClashRuleInfo or by
 * collecting one from a new clash test view model, and serializes it under the Clash Rule Info
 * key.
 */
using ClashDetection.UI.ViewModels;
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics;
using Newtonsoft.Json;

namespace ClashDetection.Revit.Logs
{
  internal class LogClashRuleEventHandler : LogEventHandler
  {
    [JsonProperty("Clash Rule Info")] internal ClashRuleInfo ClashRuleInfo { get; }

    internal LogClashRuleEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product,
        ClashRuleInfo clashRuleInfo, string subGroup = "Clash Detection") : base(name, modelName, modelYear, product,
        subGroup) =>
        ClashRuleInfo = clashRuleInfo;

    internal LogClashRuleEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product,
        NewClashTestViewModel newClashTestModel, string subGroup = "Clash Detection") : base(name, modelName, modelYear, product,
        subGroup)
    {
      // Names and severity display values are copied, so the entry holds plain strings instead of
      // view model references.
      ClashRuleInfo = new ClashRuleInfo
      {
        TestName = newClashTestModel.Name,
        CriticalSeverity = newClashTestModel.CriticalSeverity.DisplayValue,
        MinorSeverity = newClashTestModel.MinorSeverity.DisplayValue
      };

      // Only selected categories and models are recorded, by name, in the order the view model
      // lists them; the Add calls need ClashRuleInfo to start with non-null collections.
      foreach (ClashElementCategoryViewModel categoryViewModel in newClashTestModel.SelectedSourceCategories)
        ClashRuleInfo.SourceCategories.Add(categoryViewModel.Name);
      foreach (ClashElementCategoryViewModel categoryViewModel in newClashTestModel.SelectedTargetCategories)
        ClashRuleInfo.TargetCategories.Add(categoryViewModel.Name);
      foreach (ClashDocumentViewModel documentViewModel in newClashTestModel.SelectedRevitModels)
        ClashRuleInfo.IncludedModelNames.Add(documentViewModel.Name);
    }
  }
}
