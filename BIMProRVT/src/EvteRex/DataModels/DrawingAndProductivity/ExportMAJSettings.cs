/*
 * Persisted export options. A new instance starts with fabrication notes, dynamic holes and
 * insulation turn-off all enabled.
 */
using BradeLia.XMLSettings;

namespace EvteRex.DataModels.DrawingAndProductivity
{
    public class ExportMAJSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

		public bool WriteToFabricationNotes { get; set; } = true;
        public bool IncludeDynamicHoles { get; set; } = true;
        public bool TurnOffInsulation { get; set; } = true;
	}
}
