/*
 * Keeps one settings object of type T in an XML file, either one file per model or one shared
 * file, and loads it as soon as the wrapper is built. Loading picks whichever file exists and
 * reads it with XmlSerializer, falling back to a fresh T whenever reading fails. For types
 * implementing IClassForwardsCompatible, loading also backs up and converts files written by older
 * versions. Saving stamps the calling assembly's version onto XMLSettings and refuses when the
 * file cannot be opened for writing. Both loading and saving report the path to the analytics
 * command stack.
 */
using BradeLia.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;


namespace BradeLia.XMLSettings
{
    public class SettingsXML<T> where T : ISettingsXML, new()
    {
        #region Public Members

        //Access for UI
        public T XMLSettings { get; set; } = new T();

        #endregion

        #region Internal Members

        internal string FileSuffixOverride { get; set; }

        internal string ModelName { get; set; } = null;

        internal string FolderPath { get; set; } = null;

        internal bool IsModelSpecific { get; set; } = false;
        internal BRADELIA_Version SettingsVersion
        {
	        get => XMLSettings?.SettingsVersion;
        }
        /// <summary>
        /// For example, a FolderPath of C:\S with no override gives
        /// C:\S\ExampleSettingsToBeSerialized.xml for that type; Path.Combine throws if FolderPath
        /// is null.
        /// </summary>
        internal string FilePath_Generic
        {
            get
            {
                return Path.Combine(FolderPath, (FileSuffixOverride ?? typeof(T).Name) + FileExtension);
            }
        }

        /// <summary>
        /// With ModelName "Tower", the same case gives
        /// C:\S\Tower-ExampleSettingsToBeSerialized.xml.
        /// </summary>
        internal string FilePath_ModelSpecific
        {
            get
            {
                return Path.Combine(FolderPath, $"{ModelName}-{FileSuffixOverride ?? typeof(T).Name}" + FileExtension);
            }
        }

        /// <summary>
        /// This is read each time a path is built, so a later change affects only later saves and
        /// loads; the constructor has already loaded with .xml.
        /// </summary>
        internal string FileExtension { get; set; } = ".xml";
        internal bool IsGeneric { get; set; } = true;
        #endregion

        #region Constructors


        public SettingsXML(string folderPath, string modelName = null, string fileSuffixOverride = null, bool isAlsoGeneric = true)
        {
            FolderPath = folderPath;
            ModelName = modelName;
            FileSuffixOverride = fileSuffixOverride;
            // Any non-empty model name makes the model file take precedence for reading and
            // writing; isAlsoGeneric decides whether the shared file may be used.
            IsModelSpecific = !string.IsNullOrEmpty(modelName);
            IsGeneric = isAlsoGeneric;

            // Because loading happens here, the path members above must be set first, and every
            // instance starts with either the file's contents or defaults.
            DeserializeFromXML();
        }

        #endregion Constructors

        #region Methods

        //Use default functions:
        internal bool SerializeToXML()
        {
            // The model path wins over the shared path; with neither flag set, no path is
            // produced, so the save fails and the message box is shown.
            var fileName = IsModelSpecific ? FilePath_ModelSpecific : IsGeneric ? FilePath_Generic : null;
            var saved = SerializeToXML(fileName);

            if (!saved)
                System.Windows.MessageBox.Show($"Failed writing to: {fileName}{Environment.NewLine}Please check that this file is not read-only or in use by another process.", "Error - Settings not saved.");

            return saved;
        }

        public bool IsFileInUse(string filePathName)
        {
            // A missing file counts as free, so a first save can create it.
            if (!File.Exists(filePathName))
                return false;
            try
            {
                // Opening the file for write without writing to it detects locks and read-only
                // files; any exception is logged and treated as in use.
                using (FileStream stream = File.OpenWrite(filePathName)) { if (stream == null) return true; }
                return false;

            }catch (System.IO.IOException e)
            {
                Log.Instance.Error(e, "Failed to open");
                return true;
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Instance.Error(e, "Failed to open");
                return true;
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, "Failed to open");
                return true;
            }
        }
        protected virtual bool SerializeToXML(string filePathName)
        {
            try
            {
                var dirName = Path.GetDirectoryName(filePathName);
                if (!Directory.Exists(dirName))
                    Directory.CreateDirectory(dirName);
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // This check runs before the StreamWriter is created, because creating it would
                // truncate the existing file.
                if (IsFileInUse(filePathName))
                {
                    Log.Instance.Error("Attempted to save settings used in another process", new System.Diagnostics.StackTrace());
                    return false;
                }
                using (TextWriter textWriter = new StreamWriter(filePathName))
                {
                    // The version is stamped just before writing, so each file saved here records
                    // the version of the assembly that saved it.
                    XMLSettings.SettingsVersion = new BRADELIA_Version(Assembly.GetCallingAssembly().GetName().Version);
                    serializer.Serialize(textWriter, XMLSettings);
                }
                Logging.Analytics.CommandStack.UpdateTrackedSettings(filePathName);
                return true;
            }
            catch (Exception e)
            {
                Log.Instance.Error(e ,"Failed to Save Settings");
                return false;
            }
        }

        internal void DeserializeFromXML()
        {
            // Only IsModelSpecific decides which path is passed on; the overload below chooses the
            // actual source file again from what exists on disk.
            var filePathName = IsModelSpecific ? FilePath_ModelSpecific : FilePath_Generic;

            try
            {
                XMLSettings = DeserializeFromXML(filePathName);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e ,"Failed to read settings from XML file.");
                // Any exception from the overload leaves a fresh default T, here without a stamped
                // version.
                XMLSettings = new T();
            }

            Logging.Analytics.CommandStack.UpdateTrackedSettings(filePathName);
        }

        private BRADELIA_Version getSettingsVersion(string filePathName)
        {
	        try
	        {
		        var rootName = "SettingsVersion";
				// The document's root is T, so a second serializer rooted at SettingsVersion is
				// needed; the reader moves to the first descendant with that name and deserializes
				// only that subtree.
				var serializer = new XmlSerializer(typeof(BRADELIA_Version), new XmlRootAttribute(rootName));

		        BRADELIA_Version readVersion = null;

		        // FileShare.ReadWrite lets this read succeed while another handle has the file
		        // open for writing.
		        using (FileStream fs =
		               new FileStream(filePathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		        using (TextReader textReader = new StreamReader(fs))
		        {
			        var reader = new XmlTextReader(textReader);
			        // With no resolver, external DTDs and entities referenced in the file are not
			        // fetched.
			        reader.XmlResolver = null;
			        reader.ReadToDescendant(rootName);
			        readVersion = serializer.Deserialize(reader.ReadSubtree()) as BRADELIA_Version;
			        reader.Close();
		        }

		        return readVersion;
	        }
	        catch (Exception e)
	        {
		        Log.Instance.Error(e);
		        return null;
	        }
        }

        protected virtual T DeserializeFromXML(string filePathName)
        {
	        var callingVersion = new BRADELIA_Version(Assembly.GetCallingAssembly().GetName().Version);
	        // The model file is used if it exists, otherwise the shared file if it is allowed and
	        // present; so a new model with only the shared file on disk starts from the shared
	        // settings.
	        var sourceFileExists =
		        (IsModelSpecific && File.Exists(FilePath_ModelSpecific)) ? FilePath_ModelSpecific :
		        (IsGeneric && File.Exists(FilePath_Generic)) ? FilePath_Generic :
		        null;

	        //If the settings file doesn't exist, create default.
	        if (sourceFileExists == null)
	        {
		        var defaultTSettings = new T();
		        defaultTSettings.SettingsVersion = callingVersion;
		        return defaultTSettings;
	        }
	        
	        // A null result from an unreadable file is replaced by defaults below instead of being
	        // thrown.
	        T returnedSettings = (T)_deserializeType(sourceFileExists, typeof(T));

	        //If the settings did not exist as expected then create default:
	        if (returnedSettings == null)
	        {
		        var defaultTSettings = new T();
		        defaultTSettings.SettingsVersion = callingVersion;
		        returnedSettings = defaultTSettings;
	        }

	        var canConvert = returnedSettings as IClassForwardsCompatible;

	        if (canConvert != null)
	        {
		        var readingVersion = getSettingsVersion(sourceFileExists);

		        // A file saved by an older version is copied aside under that version before any
		        // conversion; a file with no readable version is copied under the calling version.
		        if (readingVersion != null && callingVersion.IsNewerThan(readingVersion))
		        {
			        //Create a backup of the existing settings at this version level before changing into the new format
			        saveBackupSettings(sourceFileExists, readingVersion.ToString() );
		        }
		        else if (readingVersion == null)
		        {
					//Create a backup of settings without version info will read as Major(0),Minor(0),Build(0),Revision(0) but let's refer to it as the calling version (first use of forwards support)
					saveBackupSettings(sourceFileExists, $"{callingVersion}");
		        }
		        // Conversion runs when no version was read or the version is older than
		        // MiniumCompatibleVersion. The file is re-read as the type GetPreviousType
		        // returns, or as T when that is null, and the result is handed to
		        // BuildFromOldVersion on the loaded settings.
		        if (readingVersion == null || readingVersion.IsOlderThan(canConvert.MiniumCompatibleVersion))
		        {
					var previousType = canConvert.GetPreviousType(readingVersion) ?? typeof(T);
					object readAsPrevious = _deserializeType(sourceFileExists, previousType);
			        canConvert.BuildFromOldVersion(readAsPrevious, FolderPath);
		        }
			}

			//Gracefully move to the latest suitable format
	        if (returnedSettings.SettingsVersion == null)
	        {
		        // This guarantees that SettingsVersion is never null on return.
		        returnedSettings.SettingsVersion = callingVersion;
	        }

	        // Tracks filePathName, the path passed in, even when the shared file was the one
	        // actually read.
	        Logging.Analytics.CommandStack.UpdateTrackedSettings(filePathName);
			return returnedSettings;
        }

        private static object _deserializeType(string filePath, Type type)
        {
	        try
	        {
		        var serializer = new XmlSerializer(type);

		        object deserializedType = null;
		        using (FileStream fs = new FileStream( 
			               filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		        {
			        var stream = new StreamReader(fs);
					var xmlReaderSettings = new XmlReaderSettings();
					// With CloseInput set, disposing the XmlReader also closes the StreamReader;
					// the FileStream is closed by its own using block.
					xmlReaderSettings.CloseInput = true;
			        using (var reader = XmlReader.Create(stream, xmlReaderSettings))
			        {
				        deserializedType = serializer.Deserialize(reader);
				        reader.Close();
			        }
		        }

		        return deserializedType;
	        }
	        catch (Exception e)
	        {
		        Log.Instance.Error(e);
		        return null;
	        }
        }

        internal string SerializeToJson()
        {
            // Serializes the wrapper itself; Newtonsoft.Json includes only public members by
            // default, so the internal paths and flags are left out.
            return JsonConvert.SerializeObject(this);
        }

        public static implicit operator T(SettingsXML<T> settings)
        {
            // Lets a SettingsXML<T> be passed wherever a T is expected; converting a null wrapper
            // throws NullReferenceException.
            return settings.XMLSettings;
        }

        #endregion

        #region Helpers
        private void saveBackupSettings(string filePathName, string version)
        {
            var oldSettings = new System.IO.FileInfo(filePathName);
            var backupFileName = Path.Combine(oldSettings.Directory.FullName, $"{Path.GetFileNameWithoutExtension(filePathName)}{version.Replace(".","_")}{oldSettings.Extension}");
            try
            {
                File.Copy(filePathName, backupFileName, true);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
            
		}
        #endregion
    }

}
