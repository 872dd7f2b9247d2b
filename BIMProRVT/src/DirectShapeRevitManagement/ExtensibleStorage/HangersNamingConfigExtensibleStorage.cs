/*
 * Reads and writes the hanger naming setting as a string field on the hanger data storage entity
 * in a Revit document. Get only reads; Update writes the new value inside a named transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using DirectShapeControl.ExtensibleStorage;
using static DirectShapeControl.Static.Constants;
using BradeLia.Revit.Utilities;
using System;

namespace DirectShapeRevitManagement.ExtensibleStorage
{
	internal static class HangersNamingConfigExtensibleStorage
	{
		internal static string Get(Document document)
		{
			Schema schema = DirectShapeHangerDataStorage.GetExtensibleStorageSchema(document);
			DataStorage dataStorage = DirectShapeHangerDataStorage.GetDataStorage(document, schema);

			// Reading an Entity needs no transaction, so Get can be called outside one.
			Entity entity = dataStorage.GetEntity(schema);

			Field field = schema.GetField(HangerNaming.FIELD);

			return entity.Get<string>(field);
		}

		internal static void Update(Document document, string value)
		{
			Schema schema = DirectShapeHangerDataStorage.GetExtensibleStorageSchema(document);
			DataStorage dataStorage = DirectShapeHangerDataStorage.GetDataStorage(document, schema);

			// The entity is fetched outside the transaction; Set below changes only this copy, and
			// SetEntity writes it back to the element.
			Entity retrievedEntity = dataStorage.GetEntity(schema);
			Field placementRules = schema.GetField(HangerNaming.FIELD);

			// Both the field write and SetEntity modify the document, so they run together inside
			// one named transaction.
			TransactionUtils.WrapInTransaction(document,
				() =>
				{
					retrievedEntity.Set(placementRules, value);

					dataStorage.SetEntity(retrievedEntity);
				}, Transactions.UPDATE_HANGERS_NAMING_STORAGE_TRANSACTION);
		}
	}
}
