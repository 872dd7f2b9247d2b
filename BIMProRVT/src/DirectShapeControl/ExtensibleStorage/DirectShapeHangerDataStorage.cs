/*
 * Keeps the plugin's settings in one named DataStorage element per document, under an extensible
 * storage schema with four string fields. GetExtensibleStorageSchema resolves the schema first,
 * and GetDataStorage then resolves the element for that schema. Both store their result in the
 * document's ExtensibleStorageCache instance, so later calls skip the collector searches. Every
 * new schema gets a fresh GUID under the same schema name, so a session can hold several schemas
 * with that name; FindSchema picks the one whose data a DataStorage of the document actually
 * holds. If that schema's fields differ from _storageFieldDefaultValues, RefreshSchema copies the
 * stored values out, deletes the element, builds a new schema and recreates the element with those
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using DirectShapeControl.ExtensibleStorage.Cache;
using static DirectShapeControl.Static.Constants;
using BradeLia.Revit.Utilities;

namespace DirectShapeControl.ExtensibleStorage
{
    /// <summary>
    /// Класс для создания и управления схемы данных DataStorage элемента
    /// </summary>
    internal class DirectShapeHangerDataStorage
    {
        // Значения полей схемы по умолчанию
        private static readonly Dictionary<string, string> _storageFieldDefaultValues =
            new Dictionary<string, string>
            {
                { PlacementRulesStorage.FIELD, string.Empty },
                { HangerNaming.FIELD, string.Empty },
                { HangerRounding.FIELD, string.Empty },
                { ClashTest.FIELD, string.Empty }
            };

        /// <summary>
        /// Получает DataStorage элемент созданный плагином, если его не существует то создаёт
        /// </summary>
        /// <param name="document">Текущий документ Revit</param>
        /// <param name="schema">Схема данных расширяемого хранилища (Extensible Storage Schema)</param>
        /// <returns></returns>
        internal static DataStorage GetDataStorage(Document document, Schema schema)
        {
            // The first attempt returns null when the cached DataStorageId no longer resolves to a
            // DataStorage, for example after the element was removed by an undo.
            DataStorage dataStorage = GetOrCreateDataStorage(document, schema);

            if (dataStorage is null)
            {
                ExtensibleStorageCache extensibleStorageConfiguration =
                    ExtensibleStorageCache.Instance(document);

                // Clearing the stale id makes the second call search the document by name again
                // and, if nothing is found, create a fresh element.
                extensibleStorageConfiguration.DataStorageId = null;
                dataStorage = GetOrCreateDataStorage(document, schema);
            }

            return dataStorage;
        }

        /// <summary>
        /// Получение схемы данных для DataStorage схемы плагина
        /// </summary>
        /// <param name="document">Текущий документ</param>
        /// <returns>Схема данных DataStorage(Data Storage) плагина</returns>
        internal static Schema GetExtensibleStorageSchema(Document document)
        {
            // The cache lives per document, so once Schema is set the search below is skipped on
            // later calls.
            ExtensibleStorageCache extensibleStorageConfiguration =
                ExtensibleStorageCache.Instance(document);

            if (extensibleStorageConfiguration.Schema is null)
            {
                // Only a schema whose data some DataStorage in this document holds is accepted; a
                // schema with the right name but no data here is ignored.
                extensibleStorageConfiguration.Schema = FindSchema(document);

                if (extensibleStorageConfiguration.Schema is not null)
                {
                    // RefreshSchema may replace the cached Schema with a newly built one, which is
                    // why the cache property is read again below instead of the schema found here.
                    RefreshSchema(document);
                }
            }

            if (extensibleStorageConfiguration.Schema is null)
            {
                // No matching schema exists, e.g. in a document that never stored plugin data;
                // only the schema is built here, and the element is created later by
                // GetDataStorage.
                extensibleStorageConfiguration.Schema = CreateExtensibleStorageSchema();
            }

            return extensibleStorageConfiguration.Schema;
        }

        /// <summary>
        /// Ищет среди схем с именем PlacementRulesStorage.SCHEMA_NAME ту,
        /// данные которой содержит хотя бы один DataStorage документа, и возвращает её.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private static Schema FindSchema(Document document)
        {
            // Collected once so the nested loop does not query the document again for each
            // candidate schema.
            List<DataStorage> dataStorages =
                new FilteredElementCollector(document).OfClass(typeof(DataStorage))
                    .Cast<DataStorage>()
                    .ToList();

            // Several loaded schemas can share this name with different GUIDs; the first in list
            // order that has a valid entity on any DataStorage wins.
            foreach (Schema schema in Schema.ListSchemas()
                .Where(schema => PlacementRulesStorage.SCHEMA_NAME.Equals(schema.SchemaName))
                .ToList())
            {
                foreach (DataStorage dataStorage in dataStorages)
                {
                    Entity entity = dataStorage.GetEntity(schema);

                    // GetEntity gives an invalid entity when the element holds no data for the
                    // schema, so IsValid separates storages that actually carry this schema.
                    if (entity is not null && entity.IsValid())
                    {
                        return schema;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Ищет DataStorage с именем PlacementRulesStorage.NAME,
        /// если не найден, создаёт его.
        /// </summary>
        /// <param name="document">Текущий документ</param>
        /// <param name="schema">Схема данных для DataStorage плагина</param>
        private static DataStorage GetOrCreateDataStorage(Document document, Schema schema)
        {
            ExtensibleStorageCache extensibleStorageConfiguration =
                ExtensibleStorageCache.Instance(document);

            // The name search runs only while no id is cached; GetDataStorage resets the id to
            // null to force it again.
            if (extensibleStorageConfiguration.DataStorageId is null)
            {
                // The element is matched by name alone, not by schema, and the first match is
                // taken if several share the name.
                extensibleStorageConfiguration.DataStorageId =
                    new FilteredElementCollector(document).OfClass(typeof(DataStorage))
                        .Cast<DataStorage>()
                        .FirstOrDefault(ds => ds.Name.Equals(PlacementRulesStorage.NAME))
                        ?.Id;
            }

            if (extensibleStorageConfiguration.DataStorageId is null)
            {
                // The new element gets an entity of the given schema with no values set;
                // CreateDataStorage caches its id, so GetElement below finds it.
                CreateDataStorage(document, new Entity(schema));
            }

            return (document.GetElement(extensibleStorageConfiguration.DataStorageId) as DataStorage);
        }

        /// <summary>
        /// Создаёт DataStorage с именем PlacementRulesStorage.NAME
        /// </summary>
        /// <param name="document">Текущий документ</param>
        /// <param name="entity">Наполнение объекта DataStorage плагина значениями из схемы</param>
        private static void CreateDataStorage(Document document, Entity entity)
        {
            ExtensibleStorageCache extensibleStorageConfiguration =
                ExtensibleStorageCache.Instance(document);

            // Creating an element needs an open transaction, so the work runs through
            // TransactionUtils.WrapInTransaction under the
            // CREATE_PLACEMENT_RULES_STORAGE_ELEMENT_TRANSACTION name.
            TransactionUtils.WrapInTransaction(
                document,
                () =>
            {
                DataStorage dataStorage = DataStorage.Create(document);

                dataStorage.SetEntity(entity);
                // This name is what GetOrCreateDataStorage searches for when no id is cached.
                dataStorage.Name = PlacementRulesStorage.NAME;
                // Caching the id here also replaces the stale id left behind by DeleteDataStorage
                // during RefreshSchema.
                extensibleStorageConfiguration.DataStorageId = dataStorage.Id;
            },
                Transactions.CREATE_PLACEMENT_RULES_STORAGE_ELEMENT_TRANSACTION);
        }

        /// <summary>
        /// Метод проверяет имена и типы полей схемы, чтобы при
        /// добавлении полей в схему произошло обновление существующих данных.
        /// </summary>
        /// <param name="document">Текущий документ</param>
        private static void RefreshSchema(Document document)
        {
            ExtensibleStorageCache extensibleStorageConfiguration =
                ExtensibleStorageCache.Instance(document);

            bool schemaFieldsEqual = true;

            foreach (KeyValuePair<string, string> field in _storageFieldDefaultValues)
            {
                // A field missing from the stored schema makes GetField return null, so ValueType
                // is null and never equals typeof(string); a missing field therefore counts as a
                // mismatch just like a retyped one. Example: a stored schema holding only
                // PlacementRulesStorage.FIELD fails at the first absent key checked and triggers a
                // rebuild.
                if (extensibleStorageConfiguration.Schema.GetField(field.Key)?.ValueType
                    != field.Value.GetType())
                {
                    schemaFieldsEqual = false;
                    break;
                }
            }

            // Extra fields in the stored schema that are not in _storageFieldDefaultValues do not
            // trigger a rebuild; only missing or retyped fields do.
            if (schemaFieldsEqual)
            {
                return;
            }

            // The order matters: values must be read while the old schema and element still exist,
            // and deleting before creating leaves a single element with PlacementRulesStorage.NAME
            // for the name search to find.
            TransactionUtils.WrapInTransactionGroup(
                document,
                () =>
            {
                Dictionary<string, object> fieldNamesValues = GetFieldNamesValues(document);

                DeleteDataStorage(document);

                // The cached schema is replaced by one with a new GUID and the current field list.
                extensibleStorageConfiguration.Schema = CreateExtensibleStorageSchema();

                Entity entity = new Entity(extensibleStorageConfiguration.Schema);

                foreach (KeyValuePair<string, object> field in fieldNamesValues)
                {
                    // Every copied key comes from _storageFieldDefaultValues, so the new schema
                    // has a field for each of them.
                    Field schemaField = extensibleStorageConfiguration.Schema.GetField(field.Key);

                    SetFieldValue(entity, schemaField, field.Value);
                }

                // Fields the old schema lacked stay unset on the new entity.
                CreateDataStorage(document, entity);
            },
                Transactions.REFRESH_PLACEMENT_RULES_STORAGE_SCHEMA_TRANSACTION);
        }

        /// <summary>
        /// Entity.Set is generic over the value type, so a boxed object must be matched to its
        /// runtime type before the right overload can be called; the ten types checked mirror
        /// GetFieldValue. A null field, entity or value, or a value of any other type, leaves the
        /// entity unchanged.
        /// </summary>
        private static void SetFieldValue(Entity entity, Field field, object value)
        {
            if (field is null || entity is null || value is null)
            {
                return;
            }

            if (value is int intValue)
            {
                entity.Set(field, intValue);
                return;
            }

            if (value is short shortValue)
            {
                entity.Set(field, shortValue);
                return;
            }

            if (value is double doubleValue)
            {
                entity.Set(field, doubleValue);
                return;
            }

            if (value is float floatValue)
            {
                entity.Set(field, floatValue);
                return;
            }

            if (value is bool boolValue)
            {
                entity.Set(field, boolValue);
                return;
            }

            if (value is string stringValue)
            {
                entity.Set(field, stringValue);
                return;
            }

            if (value is Guid guidValue)
            {
                entity.Set(field, guidValue);
                return;
            }

            if (value is ElementId idValue)
            {
                entity.Set(field, idValue);
                return;
            }

            if (value is UV uvValue)
            {
                entity.Set(field, uvValue);
                return;
            }

            if (value is XYZ xyzValue)
                entity.Set(field, xyzValue);
        }

        /// <summary>
        /// Получает пользовательские данные из существующей схемы.
        /// Метод нужен для дальнейшего создания новой схемы с переносом данных.
        /// </summary>
        /// <param name="document">Текущий документ</param>
        /// <returns></returns>
        private static Dictionary<string, object> GetFieldNamesValues(Document document)
        {
            ExtensibleStorageCache extensibleStorageConfiguration =
                ExtensibleStorageCache.Instance(document);

            Dictionary<string, object> fieldNamesValues = new Dictionary<string, object>();

            foreach (string fieldName in _storageFieldDefaultValues.Keys)
            {
                // Fields added since the old schema was built give null here and are not copied.
                Field field = extensibleStorageConfiguration.Schema.GetField(fieldName);

                if (field is not null)
                {
                    // The element is resolved again for each field through GetDataStorage, which
                    // uses the cached id and creates an element only if none is found.
                    Entity entity =
                        GetDataStorage(document, extensibleStorageConfiguration.Schema)
                            .GetEntity(extensibleStorageConfiguration.Schema);

                    // A value type that GetFieldValue does not handle comes back as null; it is
                    // still stored, and SetFieldValue skips it later.
                    object fieldValue = GetFieldValue(entity, field);

                    fieldNamesValues.Add(field.FieldName, fieldValue);
                }
            }

            return fieldNamesValues;
        }

        /// <summary>
        /// Возвращает значение из схемы данных объекта, на основе типа заполненного поля 
        /// </summary>
        /// <param name="entity">Данные DataStorage</param>
        /// <param name="field">Поле данных</param>
        private static object GetFieldValue(Entity entity, Field field)
        {
            // Stays null when the field's type is none of the ten checked below.
            object fieldValue = null;

            if (field.ValueType == typeof(int))
            {
                fieldValue = entity.Get<int>(field);
            }
            else if (field.ValueType == typeof(short))
            {
                fieldValue = entity.Get<short>(field);
            }
            else if (field.ValueType == typeof(double))
            {
                fieldValue = entity.Get<double>(field);
            }
            else if (field.ValueType == typeof(float))
            {
                fieldValue = entity.Get<float>(field);
            }
            else if (field.ValueType == typeof(bool))
            {
                fieldValue = entity.Get<bool>(field);
            }
            else if (field.ValueType == typeof(string))
            {
                fieldValue = entity.Get<string>(field);
            }
            else if (field.ValueType == typeof(Guid))
            {
                fieldValue = entity.Get<Guid>(field);
            }
            else if (field.ValueType == typeof(ElementId))
            {
                fieldValue = entity.Get<ElementId>(field);
            }
            else if (field.ValueType == typeof(UV))
            {
                fieldValue = entity.Get<UV>(field);
            }
            else if (field.ValueType == typeof(XYZ))
            {
                fieldValue = entity.Get<XYZ>(field);
            }

            return fieldValue;
        }

        /// <summary>
        /// Создаёт схему данных
        /// </summary>
        /// <returns></returns>
        private static Schema CreateExtensibleStorageSchema()
        {
            // A fresh GUID each time means each rebuild yields a new schema sharing the name of
            // older ones, which FindSchema tells apart by stored data.
            SchemaBuilder schemaBuilder =
                new SchemaBuilder(GenerateUniqueSchemaGuid());

            // Vendor access limits reading and writing of this data to applications carrying the
            // vendor id set below.
            schemaBuilder.SetReadAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);

            schemaBuilder.SetVendorId(PlacementRulesStorage.VENDOR_ID);

            schemaBuilder.SetSchemaName(PlacementRulesStorage.SCHEMA_NAME);
            schemaBuilder.SetDocumentation(PlacementRulesStorage.DOCUMENTATION);

            foreach (KeyValuePair<string, string> field in _storageFieldDefaultValues)
            {
                // Each field's type is the runtime type of its default value, so all four are
                // string fields; RefreshSchema compares against these same types.
                schemaBuilder.AddSimpleField(field.Key, field.Value.GetType());
            }
            Schema schema = schemaBuilder.Finish();
            Entity entity = new Entity(schema);

            foreach (KeyValuePair<string, string> nameValue in _storageFieldDefaultValues)
            {
                Field field = schema.GetField(nameValue.Key);

                entity.Set(field, nameValue.Value);
            }

            return schema;
        }

        private static Guid GenerateUniqueSchemaGuid()
        {
            Guid schemaGuid = Guid.NewGuid();

            IList<Schema> schemas = Schema.ListSchemas();

            int counter = 0;
            // At most five retries when the GUID already belongs to a loaded schema; after five
            // collisions the last GUID is returned unchecked.
            while (counter < 5 &&
              schemas.Any(p => p.GUID.Equals(schemaGuid)))
            {
                schemaGuid = Guid.NewGuid();
                counter++;
            }

            return schemaGuid;
        }

        private static void DeleteDataStorage(Document document)
        {
            // The element is resolved through GetDataStorage with the still-old cached schema, so
            // a stale cached id is looked up again by name before deleting.
            TransactionUtils.WrapInTransaction(
                document,
                () =>
                    { document.Delete(
                        GetDataStorage(
                            document,
                            ExtensibleStorageCache.Instance(document).Schema).Id);
                    },
                Transactions.DELETE_PLACEMENT_RULES_STORAGE_TRANSACTION);
        }
    }
}
