/*
 * Stores which hanger report columns are shown, whether grouping is on, and a settings version,
 * and implements the XML settings interface.
 */
using BradeLia.XMLSettings;

namespace DirectShapeManagement.Models
{
    public class HangerManagerColumnFilterSettings : ISettingsXML
    {
        public bool IsGroupingToggled { get; set; }

        public bool IsNameColumnVisible { get; set; }

        public bool IsQuantityColumnVisible { get; set; }

        public bool IsHangerTypeColumnVisible { get; set; }

        public bool IsSupportSpanColumnVisible { get; set; }

        public bool IsDescriptionColumnVisible { get; set; }

        public bool IsAreaColumnVisible { get; set; }

        public bool IsSheetColumnVisible { get; set; }
        /// <summary>
        /// Starts with all seven columns visible; grouping stays off because a bool defaults to
        /// false.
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
        public BRADELIA_Version SettingsVersion { get; set; }
    }
}
