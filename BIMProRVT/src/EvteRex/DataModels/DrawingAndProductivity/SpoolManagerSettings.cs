using BradeLia.XMLSettings;

namespace EvteRex.DataModels.DrawingAndProductivity
{
    /// <summary>
    /// The spool manager's own settings file, read beside ColumnFilterSettings and
    /// ExportMAJSettings when a document's spool model is built; it holds only its version.
    /// </summary>
    public class SpoolManagerSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
    }
}
