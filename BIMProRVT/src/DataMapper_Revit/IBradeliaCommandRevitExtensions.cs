/*
 * Builds a DataMapDirector for a Revit document by loading two settings objects from the same
 * folder: the data mapper settings and the select-all-like settings.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS;
using BradeLia.Logging;
using Newtonsoft.Json;

namespace DataMapper_Revit
{
    internal static class IBradeliaCommandRevitExtensions
    {
        internal static DataMapDirector GetDataMapDirector(this Autodesk.Revit.DB.Document doc, string settingFolderPath, ObroLix.DrawingAndProductivity.DataMapperCommands command) 
        {
            BradeLia.XMLSettings.SettingsXML<DataMapperSettings> settings = new BradeLia.XMLSettings.SettingsXML<DataMapperSettings>(settingFolderPath, null, null, true);
            BradeLia.XMLSettings.SettingsXML<SelectAllLike.Model.SelectAllLikeSettings> selectliksettings = new BradeLia.XMLSettings.SettingsXML<SelectAllLike.Model.SelectAllLikeSettings>(settingFolderPath, null, null, true);
            // The select-all-like wrapper is passed whole, while only the loaded XMLSettings
            // object of the mapper settings is handed on.
            return new DataMapDirector(doc, selectliksettings, settings.XMLSettings, command);
        }
    }
}
