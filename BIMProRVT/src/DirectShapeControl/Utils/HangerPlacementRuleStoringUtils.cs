/*
 * Keeps hanger placement rules as a JSON string in the document's extensible storage and moves
 * them to and from external JSON through JsonImportExport. Reading, both from the document and on
 * import, goes through PlacementRuleConverter, while writing uses default serialization.
 */
using DirectShapeControl.ExtensibleStorage;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using ZalraVel.ImportExportUtilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Windows;

namespace DirectShapeControl.Utils
{
    internal class HangerPlacementRuleStoringUtils
    {
        internal List<HangerPlacementRulesModel> GetSettings(Document document)
        {
            string placementRules = PlacementRulesExtensibleStorage.GetPlacementRules(document);

            // A document without stored rules yields an empty list rather than null.
            if (string.IsNullOrEmpty(placementRules))
                return new List<HangerPlacementRulesModel>();
            else
                return JsonConvert.DeserializeObject<List<HangerPlacementRulesModel>>(placementRules, _settings);
        }

        internal void SaveSettings(Document document, List<HangerPlacementRulesModel> hangerPlacementRules)
        {
            // Serialized without _settings; the converter takes part only when reading back.
            string updatedRules = JsonConvert.SerializeObject(hangerPlacementRules);
            PlacementRulesExtensibleStorage.UpdatePlacementRules(document, updatedRules);
        }

        internal static List<HangerPlacementRulesModel> ImportRules()
        {
            return JsonImportExport.Import<List<HangerPlacementRulesModel>>(_settings);
        }

        internal static void ExportRules(List<HangerPlacementRulesModel> hangerPlacementRules)
        {
            JsonImportExport.Export(hangerPlacementRules);
        }

        /// <summary>
        /// Every access builds a new settings object with its own PlacementRuleConverter.
        /// </summary>
        private static JsonSerializerSettings _settings => new JsonSerializerSettings
                                                           {
                                                               Converters = new List<JsonConverter>
                                                                            {
                                                                                    new PlacementRuleConverter()
                                                                            }
                                                           };
    }
}
