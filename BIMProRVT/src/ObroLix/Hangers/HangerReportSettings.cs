/*
 * Holds a column layout for the hanger report and builds its default layout. Settings starts
 * empty. GetDefaultSettings returns a new list of seventeen visible columns whose headers come
 * from GetDescription on HangerReportingColumns values, with DisplayIndex running 0 to 16 in list
 * order.
 */
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Keeps only the list: nothing here checks headers for duplicates or DisplayIndex values for
    /// gaps, so that order rests on whoever fills Settings.
    /// </summary>
    public class HangerReportSettings
    {
        public List<HangerReportsSetting> Settings { get; set; }

        /// <summary>
        /// Settings is left empty rather than filled with defaults, so a caller wanting the default
        /// layout must assign GetDefaultSettings() itself.
        /// </summary>
        public HangerReportSettings()
        {
            Settings = new List<HangerReportsSetting>();
        }

        /// <summary>
        /// New setting objects are built on every call, so hiding a column in one returned list
        /// never changes another call's result.
        /// </summary>
        public static List<HangerReportsSetting> GetDefaultSettings()
        {
            // Position in the list matches DisplayIndex: the entry at position n has DisplayIndex
            // n, from SpoolName at 0 through HangerNameEditable, Mark and the rest to Comments at
            // 16.
            return new List<HangerReportsSetting>()
            {
                new HangerReportsSetting()
                {
                    // Assigning IsHidden = false matters because the IsHidden setter also sets
                    // IsVisible to true. A fresh HangerReportsSetting otherwise leaves IsVisible
                    // false, so without this every default column would report itself invisible.
                    Header = HangerReportingColumns.SpoolName.GetDescription(),
                    DisplayIndex = 0,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.HangerNameEditable.GetDescription(),
                    DisplayIndex = 1,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Mark.GetDescription(),
                    DisplayIndex = 2,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Description.GetDescription(),
                    DisplayIndex = 3,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Size.GetDescription(),
                    DisplayIndex = 4,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Material.GetDescription(),
                    DisplayIndex = 5,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.ServiceName.GetDescription(),
                    DisplayIndex = 6,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Group.GetDescription(),
                    DisplayIndex = 7,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.ServiceColor.GetDescription(),
                    DisplayIndex = 8,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.RodDiameter.GetDescription(),
                    DisplayIndex = 9,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.RodCount.GetDescription(),
                    DisplayIndex = 10,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.BottomOfPipeElevation.GetDescription(),
                    DisplayIndex = 11,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.AncillaryList.GetDescription(),
                    DisplayIndex = 12,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.DimensionData.GetDescription(),
                    DisplayIndex = 13,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.AttachmentList.GetDescription(),
                    DisplayIndex = 14,
                    IsHidden = false
                },
            new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Notes.GetDescription(),
                    DisplayIndex = 15,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Comments.GetDescription(),
                    DisplayIndex = 16,
                    IsHidden = false
                }
            };
        }
    }
}
