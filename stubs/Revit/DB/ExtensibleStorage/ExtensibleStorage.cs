// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor }

    public class DataStorage : Element
    {
        public static DataStorage Create(Document document) => document.AddElement(new DataStorage());
    }

    /// <summary>The values of a schema's fields. An element hands out and keeps copies (Element.GetEntity/SetEntity).</summary>
    public class Entity
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>An entity of no schema: not valid.</summary>
        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;

        /// <summary>
        /// Always true in this stub; in Revit it turns false once the entity is no longer a valid
        /// object.
        /// </summary>
        public bool IsValidObject => true;

        public bool IsValid() => Schema != null;

        public bool RecognizedField(Field field) => field != null && Schema?.GetField(field.FieldName) != null;

        public T Get<T>(Field field) => _values.TryGetValue(field.FieldName, out var value) ? (T)value : default;

        /// <summary>
        /// No check here that the field belongs to the entity's schema; Revit throws in that case.
        /// </summary>
        public void Set<T>(Field field, T value) => _values[field.FieldName] = value;

        /// <summary>
        /// The unit is ignored in this stub, unlike Revit, which converts the value from that unit
        /// to internal units.
        /// </summary>
        public void Set<T>(Field field, T value, ForgeTypeId unitTypeId) => Set(field, value);

        internal Entity Copy()
        {
            var copy = (Entity)MemberwiseClone();
            copy._values = new Dictionary<string, object>(_values);
            return copy;
        }
    }

    public class Field
    {
        internal Field(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }

        public string FieldName { get; }

        public Type ValueType { get; }
    }

    /// <summary>Schemas built with SchemaBuilder stay known for the session (ListSchemas).</summary>
    public class Schema
    {
        private static readonly List<Schema> _schemas = new List<Schema>();
        private readonly List<Field> _fields;

        internal Schema(Guid guid, string schemaName, string documentation, List<Field> fields)
        {
            GUID = guid;
            SchemaName = schemaName;
            Documentation = documentation;
            _fields = fields;
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        public string Documentation { get; }

        public bool IsValidObject => _schemas.Contains(this);

        public Field GetField(string fieldName) => _fields.FirstOrDefault(f => f.FieldName == fieldName);

        public static IList<Schema> ListSchemas() => _schemas.ToList();

        internal static void Register(Schema schema)
        {
            _schemas.RemoveAll(s => s.GUID == schema.GUID);
            _schemas.Add(schema);
        }

        internal static void Erase(Schema schema) => _schemas.Remove(schema);
    }

    public class SchemaBuilder
    {
        private readonly Guid _guid;
        private readonly List<Field> _fields = new List<Field>();
        private string _schemaName = string.Empty;
        private string _documentation = string.Empty;

        public SchemaBuilder(Guid guid)
        {
            _guid = guid;
        }

        public void SetSchemaName(string schemaName) => _schemaName = schemaName;

        public void SetDocumentation(string documentation) => _documentation = documentation;

        /// <summary>
        /// This setter and the three below it are ignored in this stub; Revit records these values
        /// in the schema it builds.
        /// </summary>
        public void SetVendorId(string vendorId)
        {
        }

        public void SetApplicationGUID(Guid applicationGuid)
        {
        }

        public void SetReadAccessLevel(AccessLevel accessLevel)
        {
        }

        public void SetWriteAccessLevel(AccessLevel accessLevel)
        {
        }

        public void AddSimpleField(string fieldName, Type fieldType) => _fields.Add(new Field(fieldName, fieldType));

        /// <summary>Builds the schema and makes it known (Schema.ListSchemas).</summary>
        public Schema Finish()
        {
            var schema = new Schema(_guid, _schemaName, _documentation, _fields.ToList());
            Schema.Register(schema);
            return schema;
        }
    }
}
