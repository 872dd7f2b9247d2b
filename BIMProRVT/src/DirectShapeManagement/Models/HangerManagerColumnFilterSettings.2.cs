/*
 * Stores the visibility of each hanger report column and a grouping toggle as settings in the
 * ISettingsXML format. A new instance shows every column with grouping off.
 */
using System;
using BradeLia.XMLSettings;

namespace DirectShapeManagement.Models
{
    public class HangerManagerColumnFilterSettings : ISettingsXML
    {
        public Boolean IsGroupingToggled { get; set; }
        public Boolean IsNameColumnVisible { get; set; }
        public Boolean IsQuantityColumnVisible { get; set; }
        public Boolean IsHangerTypeColumnVisible { get; set; }
        public Boolean IsSupportSpanColumnVisible { get; set; }
        public Boolean IsDescriptionColumnVisible { get; set; }
        public Boolean IsAreaColumnVisible { get; set;}
        public Boolean IsSheetColumnVisible { get; set; }
        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary>
        /// All seven column flags start true. IsGroupingToggled keeps its default of false, and the
        /// constructor never sets SettingsVersion.
        /// </summary>
        public HangerManagerColumnFilterSettings()
		{
            IsNameColumnVisible = true;
            IsQuantityColumnVisible = true;
            IsHangerTypeColumnVisible = true;
            IsSupportSpanColumnVisible = true;
            IsDescriptionColumnVisible = true;
            IsAreaColumnVisible = true;
            IsSheetColumnVisible = true;
        }
    }
}
