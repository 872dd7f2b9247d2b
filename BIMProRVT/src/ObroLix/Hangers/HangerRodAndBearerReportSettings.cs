/*
 * Holds the column layout for the rod and bearer report and builds its defaults.
 * GetDefaultSettings returns a new list of thirteen visible columns headed by GetDescription on
 * HangerReportingColumns values, with DisplayIndex running 0 to 12 in list order.
 */
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Same shape as HangerReportSettings but with a different column set. It adds Type and Length,
    /// both exposed by HangerCutView, and uses HangerName rather than HangerNameEditable. It drops
    /// the spool, rod count, rod diameter, ancillary, dimension and attachment columns.
    /// </summary>
    public class HangerRodAndBearerReportSettings
    {
        public List<HangerReportsSetting> Settings { get; set; }

        /// <summary>
        /// Settings starts as an empty list; defaults are not applied here.
        /// </summary>
        public HangerRodAndBearerReportSettings()
        {
            Settings = new List<HangerReportsSetting>();
        }

        /// <summary>
        /// Internal, unlike the public counterpart in HangerReportSettings; each call builds fresh
        /// objects, so callers may change them freely.
        /// </summary>
        internal static List<HangerReportsSetting> GetDefaultSettings()
        {
            return new List<HangerReportsSetting>()
            {
                new HangerReportsSetting()
                {
                    // Each IsHidden = false is what sets IsVisible to true. The list runs
                    // HangerName, Mark, Description, Type, Material, Length, Size,
                    // BottomOfPipeElevation, ServiceName, Group, ServiceColor, Notes, Comments, so
                    // Length sits at 5 and Comments at 12.
                    Header = HangerReportingColumns.HangerName.GetDescription(),
                    DisplayIndex = 0,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Mark.GetDescription(),
                    DisplayIndex = 1,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Description.GetDescription(),
                    DisplayIndex = 2,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Type.GetDescription(),
                    DisplayIndex = 3,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Material.GetDescription(),
                    DisplayIndex = 4,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Length.GetDescription(),
                    DisplayIndex = 5,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Size.GetDescription(),
                    DisplayIndex = 6,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.BottomOfPipeElevation.GetDescription(),
                    DisplayIndex = 7,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.ServiceName.GetDescription(),
                    DisplayIndex = 8,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Group.GetDescription(),
                    DisplayIndex = 9,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.ServiceColor.GetDescription(),
                    DisplayIndex = 10,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Notes.GetDescription(),
                    DisplayIndex = 11,
                    IsHidden = false
                },
                new HangerReportsSetting()
                {
                    Header = HangerReportingColumns.Comments.GetDescription(),
                    DisplayIndex = 12,
                    IsHidden = false
                }
            };
        }
    }
}
