using System.Collections.Generic;
using System.ComponentModel;
using BradeLia.Maths.Units;
using BradeLia.Net.Utilities;

namespace FieldPoints
{
    /// <summary>
    /// The saved choices of the point report: where points come from, how they are shown and
    /// exported, and the report's columns and their order.
    /// </summary>
    public class PointReportingSettings
    {
        public enum PointSource
        {
            [Description("Selection")]
            Selection,
            [Description("Active View")]
            ActiveView,
            [Description("Model")]
            Model
        }

        /// <summary>
        /// The order of the built-in columns when none is saved, by column id.
        /// </summary>
        public static List<string> DefaultColumnOrder { get; } = new List<string> { "Name", "X", "Y", "Z", "Type", "Status", "Description", "Nested", "Host" };

        public BuiltInColumn NameColumn { get; set; } = new BuiltInColumn("Name", "Name");
        public BuiltInColumn DescriptionColumn { get; set; } = new BuiltInColumn("Description", "Description");
        public BuiltInColumn XColumn { get; set; } = new BuiltInColumn("X", "X");
        public BuiltInColumn YColumn { get; set; } = new BuiltInColumn("Y", "Y");
        public BuiltInColumn ZColumn { get; set; } = new BuiltInColumn("Z", "Z");
        public BuiltInColumn TypeColumn { get; set; } = new BuiltInColumn("Type", "Type");
        public BuiltInColumn StatusColumn { get; set; } = new BuiltInColumn("Status", "Status");
        public BuiltInColumn NestedColumn { get; set; } = new BuiltInColumn("Nested", "Nested");
        public BuiltInColumn HostColumn { get; set; } = new BuiltInColumn("Host", "Host");

        public List<CustomColumn> CustomColumns { get; set; } = new List<CustomColumn>();

        public List<string> ColumnOrder { get; set; } = new List<string>();

        public string RenumberPrefix { get; set; }

        public string RenumberNumber { get; set; } = "1";

        public PointSource SourceMode { get; set; } = PointSource.Selection;

        /// <summary>
        /// The name of the chosen coordinate system; empty means the first one available.
        /// </summary>
        public string CoordinateSystem { get; set; }

        public int Precision { get; set; } = 8;

        public LengthUnits Units { get; set; } = LengthUnits.DecimalFeet;

        public FileExtension FileFormat { get; set; } = FileExtension.CSV;

        public FileExportDelimiter Delimiter { get; set; } = FileExportDelimiter.Comma;

        public List<PointReportAdditionalExport> AdditionalExports { get; set; } = new List<PointReportAdditionalExport>();
    }
}
