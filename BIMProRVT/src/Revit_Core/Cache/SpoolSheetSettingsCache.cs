using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using ViewFrames_Revit.Sheets;

namespace Revit_Core.Cache
{
    /// <summary>
    /// This class is a temporary cache so that we dont
    /// have to call SpoolSheetSettings.GetFromModelOrUser multiple times
    /// </summary>
    public class SpoolSheetSettingsCache
    {
        Document _document;
        SpoolSheetSettingsCache(Document document)
        {
            _document = document;
        }
        /// <summary>
        /// Given a Revit document, gets first from cache or hits the database if not cached then put in cache
        /// </summary>
        internal static SpoolSheetSettings Instance(Document document)
        {
            // The key joins the file path and the project information id, so an unsaved model with
            // an empty path is keyed by the id alone.
            string keyName = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(keyName))
            {
                return _instances[keyName];
            }
            else
            {
                // Only the first call per key reaches GetFromModelOrUser, which may prompt the
                // user. Later calls return the same object until ClearCache removes it.
                var spoolSheetSettings = SpoolSheetSettings.GetFromModelOrUser(document);
                _instances.Add(keyName, spoolSheetSettings);
                return spoolSheetSettings;
            }
        }
        internal static void ClearCache(Document document)
        {
            string keyName = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(keyName))
            {
                _instances.Remove(keyName);
            }
        }

        /// <summary>
        /// Static and shared by every document for the add-in's lifetime. Plain Dictionary access,
        /// so this is not synchronised across threads.
        /// </summary>
        static Dictionary<string, SpoolSheetSettings> _instances = new Dictionary<string, SpoolSheetSettings>();
    }
}
