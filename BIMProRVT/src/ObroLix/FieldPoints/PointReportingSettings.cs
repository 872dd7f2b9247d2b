/*
 * Holds the options for point report files, such as coordinate system, delimiter, column order,
 * precision and units, and saves them as XML or JSON. The constructor sets the defaults. An XML
 * load that fails is logged and returns null rather than throwing, so callers must handle a null
 * result.
 */
using BradeLia.Logging;
using BradeLia.Net.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ObroLix.FieldPoints
{
    public class PointReportingSettings
    {
        public string CoordinateSystem { get; set; } //a coordinate system that is processed by the CoordGetter

        /// <summary>
        /// Only the XML element name changes; SerializeToJson still writes the property name,
        /// because Newtonsoft does not read XmlElement attributes.
        /// </summary>
        [XmlElement("PointReportDelimiter")]
        public FileExportDelimiter Delimiter { get; set; }

        [XmlElement("PointReportFileFormat")]
        public FileExtension FileFormat { get; set; }

        public List<string> AdditionalExports { get; set; }
        public List<string> ExportColumnsToHide { get; set; } = new List<string>();
        public List<string> ImportColumnsToHide { get; set; } = new List<string>();
        public List<string> CompareColumnsToHide { get; set; } = new List<string>();

        public PointReportColumnOrder ColumnOrder { get; set; }

        public PointReportHeaderText HeaderText { get; set; }

        public int Precision { get; set; }

        public PointReportUnits Units { get; set; }

        public PointReportingSettings()
        {
            // ProjectBasePoint is one of the fixed names CoordGetter recognizes, so a new settings
            // object reports relative to the project base point.
            CoordinateSystem = PointReportCoordinateSystem.ProjectBasePoint;
            Delimiter = FileExportDelimiter.Comma;
            FileFormat = FileExtension.CSV;
            ColumnOrder = PointReportColumnOrder.YXZ;
            HeaderText = PointReportHeaderText.XYZ;
            Precision = 8;
            Units = PointReportUnits.DecimalFeet;
            AdditionalExports = new List<string>();
        }

        internal static PointReportingSettings DeSerializeFromXml(string filePathName)
        {
            PointReportingSettings reportingSettings = null;

            try
            {
                // XmlSerializer runs the parameterless constructor first, so any element missing
                // from the file keeps the default set there.
                XmlSerializer serializer = new XmlSerializer(typeof(PointReportingSettings));
                using (TextReader reader = new StreamReader(filePathName))
                {
                    reportingSettings =
                        (PointReportingSettings)serializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return reportingSettings;
        }

        internal void SerializeToXml(string filePathName)
        {
            try
            {
                string directory = Path.GetDirectoryName(filePathName);
                // The folder is created first because StreamWriter does not create missing
                // directories; any failure here or while writing is logged and not rethrown.
                if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

                XmlSerializer serializer =
                    new XmlSerializer(typeof(PointReportingSettings));

                using (TextWriter writer = new StreamWriter(filePathName))
                {
                    serializer.Serialize(writer, this);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        internal string SerializeToJson()
        {
            // Serializes with Newtonsoft defaults, so every public property is written, including
            // the hide lists and AdditionalExports.
            return JsonConvert.SerializeObject(this);
        }
    }
}
