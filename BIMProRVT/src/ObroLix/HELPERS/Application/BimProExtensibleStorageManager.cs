/*
 * Stores job and package settings for each Revit document in an extensible-storage entity attached
 * to a DataStorage element, and exposes them through one process-wide instance. Initialize must
 * run for a document first. It finds or builds a schema named SchemaName, then finds or creates
 * the DataStorage and Entity and fills in defaults. If the schema's field types no longer match
 * the defaults, it rebuilds the schema and carries the old values over. Finally it stamps the
 * settings version. After that, GetValue reads fields of the current entity, while SetValue,
 * SetValues and ResetSettingsToDefault write fields and then call Save to push the entity back
 * onto the element. The defaults dictionary sets both the list of schema fields and each field's
 * value type, so a new setting needs an enum member and a non-null default of a storable type.
 * Creating elements and setting entities changes the document, so Revit requires an open
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using Document = Autodesk.Revit.DB.Document;

namespace ObroLix.HELPERS.Application
{
    /// <summary>
    /// The one instance outlives any single document: records for all documents sit in the static
    /// list, and _currentStorageData follows the last Initialize call.
    /// </summary>
    public sealed class BimProExtensibleStorageManager
    {
        /// <summary>
        /// Initialize finds an existing schema by this name rather than by GUID, because each
        /// rebuild gives the schema a new random GUID.
        /// </summary>
        private const string SchemaName = "BIMPro_Schema";

        /// <summary>
        /// Created eagerly and the constructor is private, so Instance is the only way to reach the
        /// manager.
        /// </summary>
        private static readonly BimProExtensibleStorageManager _instance = new BimProExtensibleStorageManager();

        /// <summary>
        /// One record is added at the end of each Initialize that gets that far;
        /// ValidateExtensibleStorageDatas drops records whose document, element, entity or schema
        /// is no longer a valid object.
        /// </summary>
        private static List<ExtensibleStorageData> _extensibleStorageDatas;

        /// <summary>
        /// Keys become schema field names and each value's runtime type becomes the field type:
        /// PackageID's default 0 gives an int field, JobID's string.Empty gives a string field,
        /// AssociatedWithBim360's false gives a bool field.
        /// </summary>
        private static Dictionary<Settings, object> _defaultSettingsValues = GetDefaultSettingsValues();

        /// <summary>
        /// Every getter and setter works on this record, so with several documents open, reads and
        /// writes go to whichever document was initialized last.
        /// </summary>
        private ExtensibleStorageData _currentStorageData;

        private bool _isInitialized;

        public static BimProExtensibleStorageManager Instance => _instance;


        /// <summary>
        /// JobID is stored as text, so it is parsed here: "1234" gives 1234, while an empty, null
        /// (not initialized) or non-numeric value gives 0.
        /// </summary>
        public static int JobId
        {
            get
            {
                int result;
                if (!int.TryParse(Instance.GetValue(ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Settings.JobID)
                        ?.ToString(), out result))
                {
                    return 0;
                }

                return result;
            }
        }

        public static bool IsInitialized
        {
            get => Instance._isInitialized;
        }

        private BimProExtensibleStorageManager()
        {
        }

        /// <summary>
        /// Returns the first DataStorage in the document whose entity for bimProSchema is non-null
        /// and carries a schema, or null if none does.
        /// </summary>
        private DataStorage GetDataStorage(Document doc, Schema bimProSchema)
        {
            foreach (DataStorage currDataStorage in new FilteredElementCollector(doc)
                         .OfClass(typeof(DataStorage)).Cast<DataStorage>().ToList())
            {
                Entity currEntity = currDataStorage.GetEntity(bimProSchema);

                if (currEntity != null && currEntity.Schema != null)
                {
                    return currDataStorage;
                }
            }

            return null;
        }

        private static Dictionary<Settings, object> GetDefaultSettingsValues()
        {
            Dictionary<Settings, object> result = new Dictionary<Settings, object>();
            try
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                result.Add(Settings.SettingsVersion, assem.GetName().Version.ToString());
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
                result.Add(Settings.SettingsVersion, "0.0.0.0");
            }

            result.Add(Settings.JobNumber, "0");
            result.Add(Settings.JobID, string.Empty);
            result.Add(Settings.JobName, string.Empty);
            result.Add(Settings.PackageName, string.Empty);
            result.Add(Settings.PackageID, 0);
            result.Add(Settings.DeliveryInstructions, string.Empty);
            result.Add(Settings.Customer, string.Empty);
            result.Add(Settings.Location, string.Empty);
            result.Add(Settings.DueDate, string.Empty);
            result.Add(Settings.AssociatedWithBim360, false);
            result.Add(Settings.CustomColumnMapperSettings, string.Empty);
            return result;
        }

        /// <summary>
        /// Snapshot of every default setting the current schema has a field for, keyed by field
        /// name (the enum member name); settings without a field are skipped. Initialize takes this
        /// snapshot before deleting the storage so the values survive a schema rebuild.
        /// </summary>
        public Dictionary<string, object> GetFieldNamesValues()
        {
            Dictionary<string, object> fieldNameValues = new Dictionary<string, object>();
            foreach (Settings setting in _defaultSettingsValues.Keys)
            {
                Field field = _currentStorageData.Schema.GetField(setting.ToString());
                if (field != null)
                {
                    object value = GetFieldValue(_currentStorageData.Entity, field);
                    fieldNameValues.Add(field.FieldName, value);
                }
            }

            return fieldNameValues;
        }

        /// <summary>
        /// Entity.Get needs the exact generic type, so the field's declared ValueType picks the
        /// matching overload; a type outside this list yields null.
        /// </summary>
        private object GetFieldValue(Entity entity, Field field)
        {
            object value = null;
            if (field.ValueType == typeof(int))
            {
                value = _currentStorageData.Entity.Get<int>(field);
            }
            else if (field.ValueType == typeof(short))
            {
                value = _currentStorageData.Entity.Get<short>(field);
            }
            else if (field.ValueType == typeof(double))
            {
                value = _currentStorageData.Entity.Get<double>(field);
            }
            else if (field.ValueType == typeof(float))
            {
                value = _currentStorageData.Entity.Get<float>(field);
            }
            else if (field.ValueType == typeof(bool))
            {
                value = _currentStorageData.Entity.Get<bool>(field);
            }
            else if (field.ValueType == typeof(string))
            {
                value = _currentStorageData.Entity.Get<string>(field);
            }
            else if (field.ValueType == typeof(Guid))
            {
                value = _currentStorageData.Entity.Get<Guid>(field);
            }
            else if (field.ValueType == typeof(ElementId))
            {
                value = _currentStorageData.Entity.Get<ElementId>(field);
            }
            else if (field.ValueType == typeof(UV))
            {
                value = _currentStorageData.Entity.Get<UV>(field);
            }
            else if (field.ValueType == typeof(XYZ))
            {
                value = _currentStorageData.Entity.Get<XYZ>(field);
            }

            return value;
        }

        /// <summary>
        /// Same as the two-argument overload with error logging turned on.
        /// </summary>
        public object GetValue(Settings settingName)
        {
            return GetValue(settingName, true);
        }

        /// <summary>
        /// Returns null in three cases: no schema yet, no field for the setting, or an exception
        /// (logged only when loggingEnabled). A null read becomes an empty value of the field's
        /// type, for example string.Empty for a string field or ElementId.InvalidElementId for an
        /// ElementId field.
        /// </summary>
        public object GetValue(Settings settingName, bool loggingEnabled)
        {
            try
            {
                // Before Initialize has run there is no record, so callers get null rather than an
                // exception.
                if (_currentStorageData == null || _currentStorageData.Schema == null)
                {
                    return null;
                }

                Field field = _currentStorageData.Schema.GetField(settingName.ToString());

                if (field == null)
                {
                    return null;
                }

                object value = GetFieldValue(_currentStorageData.Entity, field);

                if (value == null)
                {
                    if (field.ValueType == typeof(int))
                    {
                        return 0;
                    }
                    else if (field.ValueType == typeof(short))
                    {
                        return 0;
                    }
                    else if (field.ValueType == typeof(double))
                    {
                        return 0.0;
                    }
                    else if (field.ValueType == typeof(float))
                    {
                        return 0.0;
                    }
                    else if (field.ValueType == typeof(bool))
                    {
                        return false;
                    }
                    else if (field.ValueType == typeof(string))
                    {
                        return string.Empty;
                    }
                    else if (field.ValueType == typeof(Guid))
                    {
                        return Guid.Empty;
                    }
                    else if (field.ValueType == typeof(ElementId))
                    {
                        return ElementId.InvalidElementId;
                    }
                    else if (field.ValueType == typeof(UV))
                    {
                        return UV.Zero;
                    }
                    else if (field.ValueType == typeof(XYZ))
                    {
                        return XYZ.Zero;
                    }
                }

                return value;
            }

            catch (Exception ex)
            {
                if (loggingEnabled)
                {
                    BradeLia.Logging.Log.Instance.Error(ex);
                }

                return null;
            }
        }

        /// <summary>
        /// Convenience entry point that discards whether an update happened and the previous
        /// version.
        /// </summary>
        public static void Initialize(Document doc)
        {
            bool updateNeeded;
            string previousVersion;
            Instance.Initialize(doc, out updateNeeded, out previousVersion);
        }

        /// <summary>
        /// updateNeeded comes back true when the entity was written this call: schema rebuilt,
        /// storage created, entity reset, or stored version blank or different from the login
        /// version number. previousVersion is the SettingsVersion read before it is overwritten.
        /// </summary>
        public void Initialize(Document doc, out bool updateNeeded, out string previousVersion)
        {
            bool schemaUpdated = false;
            if (_extensibleStorageDatas == null)
            {
                _extensibleStorageDatas = new List<ExtensibleStorageData>();
            }

            // Prunes records for closed or deleted documents before the new record is compared
            // against the list.
            ValidateExtensibleStorageDatas();

            // Starts with only the document; schema, storage and entity are filled in by the steps
            // below.
            this._currentStorageData = new ExtensibleStorageData(doc);

            if (_extensibleStorageDatas.Contains(this._currentStorageData))
            {
                this._currentStorageData = _extensibleStorageDatas.FirstOrDefault(data =>
                    data.IsValid() && data.DocumentTitle == _currentStorageData.DocumentTitle);
                updateNeeded = false;
                previousVersion = null;
                return;
            }

            // ListSchemas returns every schema loaded in the session, so several may share
            // SchemaName. The first one that some DataStorage in this document holds a valid
            // entity for is chosen.
            List<DataStorage> dataStorages = new FilteredElementCollector(doc).OfClass(typeof(DataStorage))
                .Cast<DataStorage>().ToList();
            if (dataStorages.Count > 0)
            {
                foreach (Schema currSchema in Schema.ListSchemas())
                {
                    if (currSchema.SchemaName != SchemaName)
                    {
                        continue;
                    }

                    foreach (DataStorage currDataStorage in dataStorages)
                    {
                        Entity currEntity = currDataStorage.GetEntity(currSchema);
                        if (currEntity != null && currEntity.IsValid())
                        {
                            _currentStorageData.Schema = currSchema;
                            break;
                        }
                    }

                    if (_currentStorageData.Schema != null)
                    {
                        break;
                    }
                }
            }

            // Builds a fresh schema when none matched in this document, or when a listed schema
            // with the same GUID reports different documentation text.
            if (_currentStorageData.Schema == null
                || Schema.ListSchemas().Any(p =>
                    p.GUID == _currentStorageData.Schema.GUID && p.Documentation != _currentStorageData.Schema.Documentation))
            {
                _currentStorageData.Schema = InitializeBimProSchema();
                schemaUpdated = true;
            }

            // Uses the storage element carrying the chosen schema, or creates a new DataStorage
            // element and counts that as an update.
            _currentStorageData.DataStorage = GetDataStorage(doc, _currentStorageData.Schema);
            if (_currentStorageData.DataStorage == null)
            {
                _currentStorageData.DataStorage = DataStorage.Create(doc);
                schemaUpdated = true;
            }

            // A missing, empty or other-GUID entity is replaced by a new one filled with defaults.
            // It exists only in memory until SetEntity further down.
            _currentStorageData.Entity = _currentStorageData.DataStorage.GetEntity(_currentStorageData.Schema);
            if (_currentStorageData.Entity == null || _currentStorageData.Entity.Schema == null
                                              || !_currentStorageData.Entity.SchemaGUID.Equals(_currentStorageData.Schema.GUID))
            {
                _currentStorageData.Entity = new Entity(_currentStorageData.Schema);

                // SetFieldValue does nothing for a null field, so a default with no matching field
                // is skipped silently.
                foreach (KeyValuePair<Settings, object> entry in _defaultSettingsValues)
                {
                    Field field = _currentStorageData.Schema.GetField(entry.Key.ToString());
                    SetFieldValue(_currentStorageData.Entity, field, entry.Value);
                }

                schemaUpdated = true;
            }

            // Each default must have a field whose value type equals the default's runtime type.
            // For example, a stored schema whose PackageID field is a string while the default is
            // int 0 triggers the rebuild below.
            if (_currentStorageData != null && _currentStorageData.Schema != null)
            {
                bool isDataOutOfSync = false;
                foreach (KeyValuePair<Settings, object> entry in _defaultSettingsValues)
                {
                    Field field = _currentStorageData.Schema.GetField(entry.Key.ToString());
                    if (field == null || field.ValueType != entry.Value.GetType())
                    {
                        isDataOutOfSync = true;
                        break;
                    }
                }

                if (isDataOutOfSync)
                {
                    // Order matters: the values are read first because deleting the DataStorage
                    // removes its entity. Each old value is then converted to the new field's
                    // type, so a stored "42" moved into an int field becomes 42. Convert throws on
                    // text it cannot parse, and nothing here catches that. Settings missing from
                    // the snapshot stay unset on the new entity.
                    Dictionary<string, object> oldData = this.GetFieldNamesValues();
                    doc.Delete(_currentStorageData.DataStorage.Id);
                    _currentStorageData.Schema = InitializeBimProSchema();
                    _currentStorageData.CreateDataStorage();
                    _currentStorageData.Entity = new Entity(_currentStorageData.Schema);
                    foreach (KeyValuePair<string, object> entry in oldData)
                    {
                        Field field = _currentStorageData.Schema.GetField(entry.Key);
                        if (field != null)
                        {
                            object value = null;

                            if (field.ValueType == typeof(int))
                            {
                                value = Convert.ToInt32(entry.Value);
                            }
                            else if (field.ValueType == typeof(short))
                            {
                                value = Convert.ToInt16(entry.Value);
                            }
                            else if (field.ValueType == typeof(double))
                            {
                                value = Convert.ToDouble(entry.Value);
                            }
                            else if (field.ValueType == typeof(float))
                            {
                                value = Convert.ToDouble(entry.Value);
                            }
                            else if (field.ValueType == typeof(bool))
                            {
                                value = Convert.ToBoolean(entry.Value);
                            }
                            else if (field.ValueType == typeof(string))
                            {
                                value = Convert.ToString(entry.Value);
                            }
                            else
                            {
                                value = entry.Value;
                            }

                            SetFieldValue(_currentStorageData.Entity, field, value);
                        }
                    }

                    // Records the rebuild on FabPro1 as well as in the local flag.
                    FabPro1.SchemaUpdated = schemaUpdated = true;
                }
            }

            string version = previousVersion = (string) Instance.GetValue(Settings.SettingsVersion);
            if (schemaUpdated || string.IsNullOrWhiteSpace(version) ||
                !version.Equals(LoginData.Instance(LoginApplication.Revit).VersionNumber))
            {
                _currentStorageData.DataStorage.SetEntity(_currentStorageData.Entity);
                Instance.SetValue(Settings.SettingsVersion, LoginData.Instance(LoginApplication.Revit)?.VersionNumber);
                updateNeeded = true;
            }
            else
            {
                updateNeeded = false;
            }

            // Stores the record and sets the flag; IsInitialized reports this for the manager as a
            // whole, not per document.
            _extensibleStorageDatas.Add(_currentStorageData);
            _isInitialized = true;
        }

        internal void RemoveExtensibleStorageData(Document doc)
        {
            ExtensibleStorageData removedData = new ExtensibleStorageData(doc);

            if (_extensibleStorageDatas.Contains(removedData))
            {
                foreach (ExtensibleStorageData data in _extensibleStorageDatas.Where(data =>
                             data.IsValid() && data.DocumentTitle == removedData.DocumentTitle).ToList())
                {
                    _extensibleStorageDatas.Remove(data);
                }
            }
        }

        /// <summary>
        /// Each call makes a new schema with a random GUID, drawing again up to five times if that
        /// GUID is already listed. It gets one public read/write simple field per storable default,
        /// named after its setting. Finish registers the schema in the session, so older schemas
        /// with the same name stay listed.
        /// </summary>
        private static Schema InitializeBimProSchema()
        {
            Guid _newGuid = Guid.NewGuid();

            IList<Schema> existingSchemas = Schema.ListSchemas();

            for (int i = 1; i <= 5; i++)
            {
                if (!existingSchemas.Any(p => p.GUID.Equals(_newGuid)))
                {
                    break;
                }

                _newGuid = Guid.NewGuid();
            }

            SchemaBuilder SchemaBuilder = new SchemaBuilder(_newGuid);

            SchemaBuilder.SetSchemaName(SchemaName);
            // The application GUID and vendor id are fixed values, while the schema GUID changes
            // with every build.
            SchemaBuilder.SetApplicationGUID(new Guid("E5DEB371-394C-4781-A823-9D9D0950C7DB"));

            SchemaBuilder.SetVendorId("FP1I");
            SchemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            SchemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
            SchemaBuilder.SetDocumentation("BIMPro Schema - DO NOT DELETE");

            foreach (KeyValuePair<Settings, object> entry in _defaultSettingsValues)
            {
                if (IsDataToStoreValidType(entry.Value))
                {
                    SchemaBuilder.AddSimpleField(entry.Key.ToString(), entry.Value.GetType());
                }
            }

            return SchemaBuilder.Finish();
        }

        /// <summary>
        /// Matches exact runtime types only, through Type.Equals. A null argument would throw from
        /// GetType, which is one reason every default must be non-null.
        /// </summary>
        private static bool IsDataToStoreValidType(object oDataToStore)
        {
            return new List<Type>()
            {
                typeof(int),
                typeof(short),
                typeof(double),
                typeof(float),
                typeof(bool),
                typeof(string),
                typeof(Guid),
                typeof(ElementId),
                typeof(UV),
                typeof(XYZ)
            }.Any(type => oDataToStore.GetType().Equals(type));
        }

        /// <summary>
        /// Writes every default back, including SettingsVersion as the assembly version, and
        /// persists the entity.
        /// </summary>
        public void ResetSettingsToDefault()
        {
            Instance.SetValues(_defaultSettingsValues);
            Save();
        }

        /// <summary>
        /// Copies the in-memory entity onto the storage element, creating the element first if it
        /// is missing.
        /// </summary>
        private void Save()
        {
            if (_currentStorageData.DataStorage == null)
            {
                _currentStorageData.CreateDataStorage();
            }

            _currentStorageData.DataStorage.SetEntity(_currentStorageData.Entity);
        }

        /// <summary>
        /// A null entity, field or value makes this a no-op. The Set overload is chosen from the
        /// value's runtime type, so the value must already match the field's declared type; values
        /// of other types are ignored.
        /// </summary>
        private static void SetFieldValue(Entity entity, Field field, object oValue)
        {
            if (entity == null || field == null || oValue == null)
            {
                return;
            }

            // Diagnostic trace written only when the logger is initialized; entity, field and
            // value are all known to be non-null by this point.
            if (Log.Instance.IsInitialized)
            {
                bool entityHasValue = entity != null;
                if (entity != null)
                {
                    BradeLia.Logging.Log.Instance.Info("entity has value: true; " + entity.ToString());
                }
                else
                {
                    BradeLia.Logging.Log.Instance.Info("entity has value: false");
                }

                bool fieldHasValue = field != null;
                if (fieldHasValue)
                {
                    BradeLia.Logging.Log.Instance.Info("field has value: true; " + field.FieldName );
                }
                else
                {
                    BradeLia.Logging.Log.Instance.Info("field has value: false");
                }

                if ((entityHasValue && fieldHasValue) && entity.RecognizedField(field))
                {
                    BradeLia.Logging.Log.Instance.Info("field is recognized: true; " + field.FieldName);
                }
                else
                {
                    BradeLia.Logging.Log.Instance.Info("field is recognized: false");
                }

                bool objectHasValue = oValue != null;

                if (objectHasValue)
                {
                    BradeLia.Logging.Log.Instance.Info("object has value: true; " + objectHasValue.ToString());
                }
                else
                {
                    BradeLia.Logging.Log.Instance.Info("object has value: false");
                }
            }

            if (oValue is int)
            {
                entity.Set<int>(field, (int)oValue);
            }
            else if (oValue is short)
            {
                entity.Set<short>(field, (short)oValue);
            }
            else if (oValue is double)
            {
                entity.Set<double>(field, (double)oValue);
            }
            else if (oValue is float)
            {
                entity.Set<float>(field, (float)oValue);
            }
            else if (oValue is bool)
            {
                entity.Set<bool>(field, (bool)oValue);
            }
            else if (oValue is string)
            {
                entity.Set<string>(field, (string)oValue);
            }
            else if (oValue is Guid)
            {
                entity.Set<Guid>(field, (Guid)oValue);
            }
            else if (oValue is ElementId)
            {
                entity.Set<ElementId>(field, (ElementId)oValue);
            }
            else if (oValue is UV)
            {
                entity.Set<UV>(field, (UV)oValue);
            }
            else if (oValue is XYZ)
            {
                entity.Set<XYZ>(field, (XYZ)oValue);
            }
        }

        /// <summary>
        /// Sets one field and saves at once. Exceptions, such as calling before Initialize, are
        /// logged and swallowed, so the caller gets no failure signal.
        /// </summary>
        public void SetValue(Settings settingName, object value)
        {
            try
            {
                Field field = _currentStorageData.Schema.GetField(settingName.ToString());
                SetFieldValue(_currentStorageData.Entity, field, value);
                Save();
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Sets all fields and then saves once. If one set throws, the fields before it stay
        /// changed on the in-memory entity, but Save is not reached.
        /// </summary>
        public void SetValues(Dictionary<Settings, object> settingValues)
        {
            try
            {
                foreach (KeyValuePair<Settings, object> entry in settingValues)
                {
                    Field field = _currentStorageData.Schema.GetField(entry.Key.ToString());
                    SetFieldValue(_currentStorageData.Entity, field, entry.Value);
                }

                Save();
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Rebuilds the list from records whose document, entity, storage and schema are all still
        /// valid Revit objects.
        /// </summary>
        public void ValidateExtensibleStorageDatas()
        {
            if (_extensibleStorageDatas == null)
            {
                return;
            }

            List<ExtensibleStorageData> validData = new List<ExtensibleStorageData>();
            foreach (ExtensibleStorageData data in _extensibleStorageDatas)
            {
                if (data.IsValid())
                {
                    validData.Add(data);
                }
            }

            _extensibleStorageDatas = validData;
        }

        /// <summary>
        /// Member names are the schema field names through ToString. Renaming one makes Initialize
        /// rebuild the schema, and the old value is not carried over because migration copies by
        /// field name.
        /// </summary>
        public enum Settings
        {
            SettingsVersion,
            JobNumber,
            JobID,
            JobName,
            PackageName,
            PackageID,
            DeliveryInstructions,
            Customer,
            Location,
            DueDate,
            AssociatedWithBim360,
            CustomColumnMapperSettings
        }

    }
}
