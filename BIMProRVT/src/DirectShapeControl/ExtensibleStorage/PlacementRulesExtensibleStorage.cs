/*
 * Typed shortcuts for the placement-rules string field, delegating to
 * ExtensibleStorageDataRetriever.
 */
using Autodesk.Revit.DB;
using static DirectShapeControl.Static.Constants;

namespace DirectShapeControl.ExtensibleStorage
{
    internal static class PlacementRulesExtensibleStorage
    {
        internal static string GetPlacementRules(Document document) =>
            ExtensibleStorageDataRetriever.GetValue<string>(document, PlacementRulesStorage.FIELD);

        /// <summary>
        /// SpecTypeId.String.Text has no effect here, since SetValue passes the unit only for
        /// double, float, XYZ and UV fields.
        /// </summary>
        internal static void UpdatePlacementRules(Document document, string value) =>
            ExtensibleStorageDataRetriever.SetValue
            (
                document,
                PlacementRulesStorage.FIELD,
                value,
                SpecTypeId.String.Text,
                Transactions.UPDATE_PLACEMENT_RULES_STORAGE_TRANSACTION
            );
    }
}
