/*
 * Holds the options for uploading drawings and saves or loads them as XML files. GetSettings picks
 * the file to read: a settings file for the given model comes first, then the user-level file, and
 * if neither exists default values are used. DeSerializeFromXml and SerializeToXml catch and log
 * every exception, so a missing or broken file gives null and not an error. XmlSerializer writes
 * only public members, so the internal members (Job, Package, Workflow, Jobs, SelectedSpoolViews,
 * IgnoreRevisions) are kept only in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.XMLSettings;
using Newtonsoft.Json;
using PriraFen.Controllers_2_5;


namespace ObroLix.ProjectManagement
{
    public class UploadDrawingsSettings
    {
        public string Area { get; set; } = null;

        public string PdfPath { get; set; } = null;

        [JsonIgnore]
        internal Dictionary<string, Views.SpoolView> SelectedSpoolViews { get; set; } = 
            new Dictionary<string, Views.SpoolView>();
        public bool UseExistingPackages { get; set; }
        public bool UploadFamilyInstanceSubComponents { get; set; } = false;
        public bool UploadFabricationAncillaries { get; set; } = false;
        public bool UploadHangerCuts { get; set; } = false;

        /// <summary>
        /// Because this property is internal, it is never written to the XML file, and it is false
        /// again after every load.
        /// </summary>
        internal bool IgnoreRevisions { get; set; } = false;


        [JsonIgnore]
        internal Job Job { get; set; }

        [JsonIgnore]
        internal Package Package { get; set; }

        [JsonIgnore]
        internal Workflow Workflow { get; set; }

        [JsonIgnore]
        internal List<Job> Jobs;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor and calls it before it fills in the
        /// public properties, so both collections are never null on a loaded instance.
        /// </summary>
        public UploadDrawingsSettings()
        {
            SelectedSpoolViews = new Dictionary<string, Views.SpoolView>();
            Jobs = new List<Job>();
        }

        /// <summary>
        /// Returns null when the file is missing, cannot be read or does not match the type,
        /// because the exception is logged and not thrown again.
        /// </summary>
        internal static UploadDrawingsSettings DeSerializeFromXml(string filePathName)
        {
            UploadDrawingsSettings uploadDrawingsSettings = null;
            try
            {
                var uploadDrawingsSerializer = new XmlSerializer(typeof(UploadDrawingsSettings));
                using (TextReader textReader = new StreamReader(filePathName))
                {
                    uploadDrawingsSettings = (UploadDrawingsSettings)uploadDrawingsSerializer.Deserialize(textReader);
                    textReader.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return uploadDrawingsSettings;
        }

        internal void SerializeToXml(string filePathName)
        {
            try
            {
                // Creating a missing folder first keeps StreamWriter from failing on a new path,
                // and StreamWriter replaces any existing file.
                var directory = Path.GetDirectoryName(filePathName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                var uploadDrawingsSerializer = new XmlSerializer(typeof(UploadDrawingsSettings));
                using (TextWriter textWriter = new StreamWriter(filePathName))
                {
                    uploadDrawingsSerializer.Serialize(textWriter, this);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// The model file wins when both files exist. An empty model name gives the user-level
        /// path. The current instance's values are not used.
        /// </summary>
        public UploadDrawingsSettings GetSettings(string modelName)
        {
            UploadDrawingsSettings uploadDrawingsSettings = null;
            var modelExportSettingsFilePathName =
                DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, modelName);
            var userExportSettingsFilePathName = DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, string.Empty);
            if ((!File.Exists(modelExportSettingsFilePathName)) && (!File.Exists(userExportSettingsFilePathName)))
            {
                uploadDrawingsSettings = new UploadDrawingsSettings();
            }
            else if (File.Exists(modelExportSettingsFilePathName))
            {
                uploadDrawingsSettings = DeSerializeFromXml(modelExportSettingsFilePathName);
            }
            else if (File.Exists(userExportSettingsFilePathName))
            {
                uploadDrawingsSettings = DeSerializeFromXml(userExportSettingsFilePathName);
            }

            // Covers a file that exists but gives null when loaded, so callers always get an
            // object back.
            if (uploadDrawingsSettings == null)
            {
                uploadDrawingsSettings = new UploadDrawingsSettings();
            }

            return uploadDrawingsSettings;
        }
    }
}
