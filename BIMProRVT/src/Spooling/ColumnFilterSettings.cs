/*
 * Stores one visibility flag per spool grid column plus a settings version, and writes the whole
 * object to an XML file through XmlSerializer, which saves each public read-write property as an
 * element.
 */
using BradeLia.XMLSettings;
using System;
using System.IO;
using System.Xml.Serialization;
using BradeLia.Logging;

namespace Spooling
{
    /// <summary>
    /// Persisted visibility of the spool grid columns. All columns default to visible.
    /// </summary>
    public class ColumnFilterSettings : ISettingsXML
    {
        public bool IsSpoolTemplateColumnVisible { get; set; }

        public bool IsAreaColumnVisible { get; set; }

        public bool IsHasSheetColumnVisible { get; set; }

        public bool IsHasPdfColumnVisible { get; set; }

        public bool IsPdfPathColumnVisible { get; set; }

        public bool IsMAJPathColumnVisible { get; set; }

        public bool IsPrintSettingsColumnVisible { get; set; }

        public bool IsUploadedDateTimeColumnVisible { get; set; }

        public bool IsServerStatusColumnVisible { get; set; }

        public bool IsWorkFlowColumnVisible { get; set; }

        public bool IsPercentCompleteColumnVisible { get; set; }

        public bool IsDueDateColumnVisible { get; set; }

        public bool IsFabCompletedOnColumnVisible { get; set; }

        public bool IsFpBudgetColumnVisible { get; set; }

        public bool IsHoursLeftColumnVisible { get; set; }

        public bool IsEstimatedHoursColumnVisible { get; set; }

        public bool IsWorkItemsColumnVisible { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays at the enum default until assigned.
        /// </summary>
        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and when it reads this type
        /// back, any flag missing from the XML keeps the true value set here.
        /// </summary>
        public ColumnFilterSettings()
        {
            IsSpoolTemplateColumnVisible = true;
            IsAreaColumnVisible = true;
            IsHasSheetColumnVisible = true;
            IsHasPdfColumnVisible = true;
            IsPdfPathColumnVisible = true;
            IsMAJPathColumnVisible = true;
            IsPrintSettingsColumnVisible = true;
            IsUploadedDateTimeColumnVisible = true;
            IsServerStatusColumnVisible = true;
            IsWorkFlowColumnVisible = true;
            IsPercentCompleteColumnVisible = true;
            IsDueDateColumnVisible = true;
            IsFabCompletedOnColumnVisible = true;
            IsFpBudgetColumnVisible = true;
            IsHoursLeftColumnVisible = true;
            IsEstimatedHoursColumnVisible = true;
            IsWorkItemsColumnVisible = true;
        }

        /// <summary>
        /// Creates the target directory if it is missing. Any failure is logged rather than thrown,
        /// so the caller cannot tell the file was not written.
        /// </summary>
        internal void SerializeToXml(string filePathName)
        {
            try
            {
                // The folder is made before the writer opens because StreamWriter cannot create
                // missing directories.
                string directoryPath = Path.GetDirectoryName(filePathName);

                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // The serializer is built for this exact type, so properties only a subclass adds
                // would not be written.
                XmlSerializer serializer = new XmlSerializer(typeof(ColumnFilterSettings));

                // StreamWriter replaces any existing file at this path, and disposing it flushes
                // the XML before the method returns.
                using (TextWriter writer = new StreamWriter(filePathName))
                {
                    serializer.Serialize(writer, this);
                }
            }
            catch (Exception e)
            {
                // Errors from the path, the folder creation, the serializer setup or the write all
                // end here, and a partly written file may be left behind.
                Log.Instance.Error(e);
            }

        }
    }
}
