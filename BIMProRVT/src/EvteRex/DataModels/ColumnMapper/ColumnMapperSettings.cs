/*
 * Stores the chosen BIM parameters and fabrication columns for the column mapper as persisted XML
 * settings. The choices are kept separately for the item and drawing contexts, and IsAssigned
 * reports whether all four lists are present.
 */
using BradeLia.XMLSettings;
using System.Collections.Generic;

namespace EvteRex.DataModels.ColumnMapper
{
    public class ColumnMapperSettings : ISettingsXML
    {
        public List<BIMColumnParameter> SelectedBIMParameters_Items { get; set; }
        public List<FabColumnParameter> SelectedFabColumns_Items { get; set; }

        public List<BIMColumnParameter> SelectedBIMParameters_Drawings { get; set; }
        public List<FabColumnParameter> SelectedFabColumns_Drawings { get; set; }
        public BRADELIA_Version SettingsVersion { get; set; }
        /// <summary>
        /// True only when all four lists exist; empty lists still count as assigned.
        /// </summary>
        public bool IsAssigned()
        {
            if (SelectedBIMParameters_Items == null ||
                SelectedFabColumns_Items == null ||
                SelectedBIMParameters_Drawings == null ||
                SelectedFabColumns_Drawings == null)
                return false;
            return true;
        }

		public BRADELIA_Version MiniumCompatibleVersion { get; } = new BRADELIA_Version(6, 4, 0, 0);

	}
}
