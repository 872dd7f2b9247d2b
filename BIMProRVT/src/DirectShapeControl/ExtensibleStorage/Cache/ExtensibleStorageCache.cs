using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;

namespace DirectShapeControl.ExtensibleStorage.Cache
{
    /// <summary>
    /// Класс кэш по хранению Schema и DataStorage.
    /// Обновляет данные в случае если данные далёе по коду меняются. 
    /// </summary>
    internal class ExtensibleStorageCache
    {
        public Document Document { get; private set; }

        /// <summary>
        /// Schema - схема именованных данных, которая должна хранить все именованные данные плагина.
        /// </summary>
        internal Schema Schema { get; set; }

        internal ElementId DataStorageId { get; set; }

        /// <summary>
        /// A single static store shared across all open documents, keyed per document.
        /// </summary>
        private static Dictionary<string, ExtensibleStorageCache> _instances
            = new Dictionary<string, ExtensibleStorageCache>();

        private ExtensibleStorageCache(Document document)
        {
            Document = document;
        }

        /// <summary>
        /// Метод для инициализации кэша
        /// </summary>
        /// <param name="document">Текущий документ</param>
        /// <returns></returns>
        internal static ExtensibleStorageCache Instance(Document document)
        {
            // The key joins the file path with the project information's UniqueId, so unsaved
            // documents with an empty path can still be told apart when their UniqueIds differ.
            string key = document.PathName + document.ProjectInformation?.UniqueId;

            if (_instances.ContainsKey(key))
            {
                return _instances[key];
            }

            ExtensibleStorageCache extensibleStorageConfiguration =
                new ExtensibleStorageCache(document);

            _instances.Add(key, extensibleStorageConfiguration);

            return extensibleStorageConfiguration;
        }

        /// <summary>
        /// Метод нужен для очиски кэша
        /// значений Schema и DataStorageId
        /// </summary>
        internal void ClearCache()
        {
            // The key is rebuilt the same way as in Instance; if the path changes, for example
            // after Save As, the old entry is no longer found.
            string key = Document.PathName + Document.ProjectInformation?.UniqueId;

            if (_instances.ContainsKey(key))
            {
                _instances.Remove(key);
            }
        }
    }
}
