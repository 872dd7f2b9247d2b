/*
 * Reads and writes one named field of the plugin's DataStorage entity. Each call resolves the
 * schema and element through DirectShapeHangerDataStorage, which may first refresh the schema or
 * create the element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.ExtensibleStorage
{
    internal static class ExtensibleStorageDataRetriever
    {
        internal static FieldType GetValue<FieldType>(Document document, string fieldName)
        {
            Schema schema = DirectShapeHangerDataStorage.GetExtensibleStorageSchema(document);
            DataStorage dataStorage = DirectShapeHangerDataStorage.GetDataStorage(document, schema);
            Entity retrievedEntity = dataStorage.GetEntity(schema);

            Field field = schema.GetField(fieldName);

            // FieldType has to be the type the field was declared with; the schema built by
            // DirectShapeHangerDataStorage declares only string fields.
            return (FieldType)retrievedEntity.Get<FieldType>(field);
        }

        internal static void SetValue<FieldType>(
            Document document,
            string fieldName,
            FieldType value,
            ForgeTypeId forgeTypeId,
            string transaction = "Update BradeLia Storage.")
        {
            Schema schema = DirectShapeHangerDataStorage.GetExtensibleStorageSchema(document);
            DataStorage dataStorage = DirectShapeHangerDataStorage.GetDataStorage(document, schema);
            Entity retrievedEntity = dataStorage.GetEntity(schema);

            Field placementRules = schema.GetField(fieldName);

            TransactionUtils.WrapInTransaction(
                document,
                () =>
                {
                    // Double, float, XYZ and UV fields are written with the unit given by
                    // forgeTypeId; other types are written without it.
                    if (placementRules.ValueType == typeof(double) || placementRules.ValueType == typeof(float)
                        || placementRules.ValueType == typeof(XYZ) || placementRules.ValueType == typeof(UV))
                    {
                        retrievedEntity.Set(placementRules, value, forgeTypeId);
                    }
                    else
                    {
                        retrievedEntity.Set(placementRules, value);
                    }
                    // The changed entity reaches the element only when SetEntity writes it back
                    // inside the transaction.
                    dataStorage.SetEntity(retrievedEntity);
                },
                transaction);
        }
    }
}
