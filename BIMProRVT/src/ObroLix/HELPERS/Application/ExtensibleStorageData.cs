/*
 * Groups one document's storage handles: the document, its DataStorage element, the entity and the
 * schema, which the storage manager fills in step by step. IsValid requires all four to be
 * non-null and still valid Revit objects. Equality and hash code go only by document title, with
 * null read as empty, and Equals also requires both records to be valid.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB.ExtensibleStorage;
using Document = Autodesk.Revit.DB.Document;

namespace ObroLix.HELPERS.Application
{
    class ExtensibleStorageData
    {
        private Document _doc;

        public ExtensibleStorageData(DataStorage dataStorage, Document document, Entity entity, Schema schema) : this(document)
        {
            DataStorage = dataStorage;
            Entity = entity;
            Schema = schema;
        }

        public ExtensibleStorageData(Document document)
        {
            _doc = document;
        }

        public DataStorage DataStorage { get; set; }

        public string DocumentTitle => _doc?.Title;

        public Entity Entity { get; set; }

        public Schema Schema { get; set; }

        /// <summary>
        /// Adds a new DataStorage element to the stored document, which needs an open transaction.
        /// </summary>
        public void CreateDataStorage()
        {
            this.DataStorage = DataStorage.Create(_doc);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ExtensibleStorageData other))
            {
                return false;
            }

            if (!this.IsValid() || !other.IsValid())
            {
                return false;
            }

            string documentATitle = this.DocumentTitle == null ? string.Empty : this.DocumentTitle;
            string documentBTitle = other?.DocumentTitle == null ? string.Empty : other.DocumentTitle;
            if (documentATitle == documentBTitle)
            {
                return true;
            }

            return false;
        }

        public bool IsValid()
        {
            return (_doc != null && _doc.IsValidObject) && (Entity != null && Entity.IsValidObject) && (DataStorage != null && DataStorage.IsValidObject) && (Schema != null && Schema.IsValidObject);
        }

        /// <summary>
        /// Uses only the title, consistent with Equals, so records for documents with the same
        /// title share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            string documentTitle = this.DocumentTitle == null ? string.Empty : this.DocumentTitle;

            return 539060726 + EqualityComparer<string>.Default.GetHashCode(documentTitle);
        }
    }
}
