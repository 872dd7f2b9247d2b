using BradeLia.Logging;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The saved item numbering choices: the numbers' prefix and first number, numbering in pick
    /// order, and giving items alike (the same values in Fields) one number.
    /// </summary>
    public class ItemNumberingSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public string Prefix { get; set; } = string.Empty;

        public string StartingNumber { get; set; } = "1";

        public bool SelectionOrder { get; set; }

        public bool GroupSimilar { get; set; }

        public List<FilterFieldWithSource> Fields { get; set; } = new List<FilterFieldWithSource>();

        /// <summary>
        /// Null when the file cannot be read.
        /// </summary>
        public static ItemNumberingSettings DeSerializeFromXml(string path)
        {
            try
            {
                using (var reader = new StreamReader(path))
                {
                    return new XmlSerializer(typeof(ItemNumberingSettings)).Deserialize(reader) as ItemNumberingSettings;
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                return null;
            }
        }

        public void SerializeToXml(string path)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var writer = new StreamWriter(path))
                {
                    new XmlSerializer(typeof(ItemNumberingSettings)).Serialize(writer, this);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
        }
    }
}
