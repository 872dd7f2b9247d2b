using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using BradeLia.Logging;

namespace ObroLix.DrawingAndProductivity
{
    /// <summary>
    /// Columns chosen in the Fabrication Properties dialog, kept in the order they were shown.
    /// </summary>
    public class FabricationPropertiesSettings
    {
        public List<string> WantedFabPartProps { get; set; }

        public FabricationPropertiesSettings()
        {
            WantedFabPartProps = new List<string>();
        }

        /// <summary>
        /// A file that cannot be read gives the default settings (no columns); the error is logged.
        /// </summary>
        internal static FabricationPropertiesSettings DeserializeFromXML(string filePathName)
        {
            try
            {
                var _xml = new XmlSerializer(typeof(FabricationPropertiesSettings));
                using (TextReader tr = new StreamReader(filePathName))
                {
                    return (FabricationPropertiesSettings)_xml.Deserialize(tr);
                }
            }
            catch (Exception _ex)
            {
                Log.Instance.Error(_ex);
            }

            return new FabricationPropertiesSettings();
        }

        /// <summary>
        /// Creates the folder on first save and overwrites any existing file. Failures are logged.
        /// </summary>
        internal void SerializeToXml(string filePathName)
        {
            try
            {
                var _pathName = Path.GetDirectoryName(filePathName);
                if (!Directory.Exists(_pathName))
                {
                    Directory.CreateDirectory(_pathName);
                }

                var _xml = new XmlSerializer(typeof(FabricationPropertiesSettings));
                using (TextWriter tw = new StreamWriter(filePathName))
                {
                    _xml.Serialize(tw, this);
                }
            }
            catch (Exception _ex)
            {
                Log.Instance.Error(_ex);
            }
        }
    }
}
