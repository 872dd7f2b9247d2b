// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldType { Instance }

    public enum ScheduleFilterType { Equal, NotEqual }

    public enum ScheduleHorizontalAlignment { Center, Left }

    public enum ScheduleSortOrder { Ascending, Descending }

    public enum SectionType { Header }

    /// <summary>A schedule view: keeps its definition (fields, filters, sorting) and its table.</summary>
    public class ViewSchedule : View
    {
        private readonly TableData tableData = new TableData();

        public ViewSchedule()
        {
            ViewType = ViewType.Schedule;
            Definition = new ScheduleDefinition(this);
        }

        public ScheduleDefinition Definition { get; }

        public ElementId TitleTextTypeId { get; set; } = ElementId.InvalidElementId;

        public TableData GetTableData() => tableData;

        /// <summary>
        /// The category id is ignored in this stub, so the schedule is tied to no category, unlike
        /// Revit, which builds a schedule of that category.
        /// </summary>
        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId) =>
            Add(document, new ViewSchedule());

        /// <summary>Adds the schedule to the document under the schedules category.</summary>
        internal static ViewSchedule Add(Document document, ViewSchedule schedule)
        {
            document.AddElement(schedule);
            schedule.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_Schedules));
            return schedule;
        }
    }

    /// <summary>The fields, filters and sort/group fields of a schedule.</summary>
    public class ScheduleDefinition
    {
        private readonly ViewSchedule schedule;
        private readonly List<ScheduleField> fields = new List<ScheduleField>();
        private int nextFieldId;

        internal ScheduleDefinition(ViewSchedule schedule)
        {
            this.schedule = schedule;
        }

        internal List<SchedulableField> SchedulableFields { get; } = new List<SchedulableField>();
        internal List<ScheduleFilter> Filters { get; } = new List<ScheduleFilter>();
        internal List<ScheduleSortGroupField> SortGroupFields { get; } = new List<ScheduleSortGroupField>();

        public bool ShowTitle { get; set; } = true;

        public bool ShowHeaders { get; set; } = true;

        public bool IsItemized { get; set; } = true;

        /// <summary>
        /// Returns only what was put in the internal list, which starts empty; Revit lists the
        /// fields that the schedule's category can show.
        /// </summary>
        public IList<SchedulableField> GetSchedulableFields() => SchedulableFields.ToList();

        public ScheduleField AddField(SchedulableField schedulableField)
        {
            var field = new ScheduleField(new ScheduleFieldId(nextFieldId++), schedulableField.GetName(schedule.Document));
            fields.Add(field);
            return field;
        }

        public ScheduleField GetField(ScheduleFieldId fieldId) => fields.FirstOrDefault(f => f.FieldId.Equals(fieldId));

        public void RemoveField(ScheduleFieldId fieldId) => fields.RemoveAll(f => f.FieldId.Equals(fieldId));

        public IList<ScheduleFieldId> GetFieldOrder() => fields.Select(f => f.FieldId).ToList();

        public void AddFilter(ScheduleFilter filter) => Filters.Add(filter);

        public void AddSortGroupField(ScheduleSortGroupField sortGroupField) => SortGroupFields.Add(sortGroupField);
    }

    /// <summary>A parameter that a schedule can show: its kind and parameter id.</summary>
    public class SchedulableField
    {
        /// <summary>
        /// The field type is dropped here and no property keeps it, unlike Revit's
        /// SchedulableField, which keeps its field type.
        /// </summary>
        public SchedulableField(ScheduleFieldType fieldType, ElementId parameterId)
        {
            ParameterId = parameterId;
        }

        public ElementId ParameterId { get; }

        /// <summary>The name of the parameter element of the id, or empty.</summary>
        public string GetName(Document document) => document?.GetElement(ParameterId)?.Name ?? string.Empty;
    }

    public class ScheduleField
    {
        private readonly string name;

        internal ScheduleField(ScheduleFieldId fieldId, string name)
        {
            FieldId = fieldId;
            this.name = name;
        }

        public ScheduleFieldId FieldId { get; }

        public string ColumnHeading { get; set; } = string.Empty;

        public bool IsHidden { get; set; }

        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }

        public double GridColumnWidth { get; set; }

        public double SheetColumnWidth { get; set; }

        public string GetName() => name;
    }

    public class ScheduleFieldId : IEquatable<ScheduleFieldId>
    {
        internal ScheduleFieldId(int value)
        {
            Value = value;
        }

        internal int Value { get; }

        public bool Equals(ScheduleFieldId other) => other is not null && other.Value == Value;

        public override bool Equals(object obj) => Equals(obj as ScheduleFieldId);

        public override int GetHashCode() => Value;
    }

    /// <summary>A filter on a schedule field (nothing reads it back).</summary>
    public class ScheduleFilter
    {
        /// <summary>
        /// Every constructor and every SetValue or SetNullValue here ignores its arguments, so a
        /// filter keeps no field, filter type or value; in Revit these are stored in the filter.
        /// </summary>
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType)
        {
        }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, int value) : this(fieldId, filterType) { }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, double value) : this(fieldId, filterType) { }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, string value) : this(fieldId, filterType) { }

        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, ElementId value) : this(fieldId, filterType) { }

        public void SetValue(int value) { }

        public void SetValue(double value) { }

        public void SetValue(string value) { }

        public void SetValue(ElementId value) { }

        public void SetNullValue() { }
    }

    public class ScheduleSortGroupField
    {
        /// <summary>
        /// The field id is ignored, so a sort/group field is tied to no field, unlike Revit, which
        /// keeps the field it sorts or groups by.
        /// </summary>
        public ScheduleSortGroupField(ScheduleFieldId fieldId)
        {
        }

        public ScheduleSortOrder SortOrder { get; set; }

        public bool ShowHeader { get; set; }

        public bool ShowFooter { get; set; }

        public bool ShowFooterTitle { get; set; }

        public bool ShowFooterCount { get; set; }

        public bool ShowBlankLine { get; set; }
    }

    /// <summary>The table of a schedule: one section a section type.</summary>
    public class TableData
    {
        private readonly List<TableSectionData> sections = Enum.GetValues<SectionType>().Select(_ => new TableSectionData()).ToList();

        public int NumberOfSections => sections.Count;

        public TableSectionData GetSectionData(int sectionIndex) => sections[sectionIndex];

        public TableSectionData GetSectionData(SectionType sectionType) => sections[(int)sectionType];
    }

    /// <summary>A section of a table: keeps the cell styles set on it.</summary>
    public class TableSectionData
    {
        private readonly Dictionary<(int Row, int Column), TableCellStyle> cellStyles = new Dictionary<(int, int), TableCellStyle>();

        public int FirstRowNumber => 0;

        public int FirstColumnNumber => 0;

        /// <summary>
        /// The height is not stored in this stub; Revit sets it on the row of the section.
        /// </summary>
        public void SetRowHeight(int row, double height)
        {
        }

        public TableCellStyle GetTableCellStyle(int row, int column) =>
            cellStyles.TryGetValue((row, column), out var style) ? style : new TableCellStyle();

        public void SetCellStyle(int row, int column, TableCellStyle style) => cellStyles[(row, column)] = style;
    }

    public class TableCellStyle
    {
        public TableCellStyle()
        {
        }

        public TableCellStyle(TableCellStyle source)
        {
            FontHorizontalAlignment = source.FontHorizontalAlignment;
        }

        public HorizontalAlignmentStyle FontHorizontalAlignment { get; set; }
    }

    /// <summary>A schedule placed on a sheet.</summary>
    public class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId { get; internal set; } = ElementId.InvalidElementId;

        public XYZ Point { get; set; } = XYZ.Zero;

        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin) =>
            document.AddElement(new ScheduleSheetInstance { ScheduleId = scheduleId, Point = origin, OwnerViewId = viewSheetId });
    }
}
