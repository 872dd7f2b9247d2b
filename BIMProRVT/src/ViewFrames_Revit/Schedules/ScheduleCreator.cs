/*
 * Collects field, filter, grouping and sorting requests by parameter name and turns them into a
 * Revit schedule in one call. Requests are kept in two parallel sets, one shared across schedules
 * and one for a single schedule, and CreateSchedule merges them with the shared set first. When a
 * view template with the configured name exists, it is applied and every queued request is
 * ignored. The Append helpers carry out the Revit definition calls for that merge and also work on
 * any existing schedule.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames_Revit.Schedules
{
    internal class ScheduleCreator
    {
        private Document _doc;
        /// <summary>
        /// Maps each schedule view template's name to the template, sorted by name, and is built
        /// only on the first read of ScheduleViewTemplateNameElements; ToDictionary throws if two
        /// templates share a name.
        /// </summary>
        private Lazy<Dictionary<string, ViewSchedule>> _scheduleViewTemplateNameElements;

        /// <summary>
        /// CreateSchedule returns null while this is INVALID.
        /// </summary>
        public BuiltInCategory Category { get; set; }
        public string ViewTemplateName { get; set; }
        internal Dictionary<string, ViewSchedule> ScheduleViewTemplateNameElements { get { return _scheduleViewTemplateNameElements.Value; } }
        /// <summary>
        /// The field sets ignore repeated names, but the filter, grouping and sorting lists keep
        /// repeats, so adding the same filter twice queues two filters.
        /// </summary>
        public HashSet<string> FieldsForAllSchedules { get; set; } = new HashSet<string>();
        public List<ScheduleFilterNameValue> ScheduleFilterNameValuesForAllSchedules { get; set; } = new List<ScheduleFilterNameValue>();
        public List<string> GroupingFieldNamesForAllSchedules { get; set; } = new List<string>();
        public List<string> SortingFieldNameForAllSchedules { get; set; } = new List<string>();

        public HashSet<string> FieldsForOneSchedule { get; set; } = new HashSet<string>();
        public List<ScheduleFilterNameValue> ScheduleFilterNameValuesForOneSchedule { get; set; } = new List<ScheduleFilterNameValue>();
        public List<string> GroupingFieldNamesForOneSchedule { get; set; } = new List<string>();
        public List<string> SortingFieldNameForOneSchedule { get; set; } = new List<string>();


        public ScheduleCreator(Document doc)
        {
            _doc = doc;

            _scheduleViewTemplateNameElements = new Lazy<Dictionary<string, ViewSchedule>>(() =>
            {
                return new FilteredElementCollector(_doc)
                    .OfClass(typeof(ViewSchedule))
                    .OfType<ViewSchedule>()
                    .Where(p => p.IsTemplate)
                    .OrderBy(p => p.Name)
                    .ToDictionary(p => p.Name, p => p);
            });
        }


        public void AddFieldForAllSchedules(string name)
        {
            if (!FieldsForAllSchedules.Contains(name))
                FieldsForAllSchedules.Add(name);
        }
        /// <summary>
        /// Each of these methods also registers the name as a field, because CreateSchedule applies
        /// filters, groupings and sortings only to fields it actually added.
        /// </summary>
        public void AddFilterForAllSchedules(string name, ScheduleFilterType filterType, object value)
        {
            if (!FieldsForAllSchedules.Contains(name))
                FieldsForAllSchedules.Add(name);
            ScheduleFilterNameValuesForAllSchedules.Add(new ScheduleFilterNameValue
            {
                Name = name,
                ScheduleFilterType = filterType,
                Value = value
            });
        }
        public void AddGroupingForAllSchedules(string name)
        {
            if (!FieldsForAllSchedules.Contains(name))
                FieldsForAllSchedules.Add(name);
            GroupingFieldNamesForAllSchedules.Add(name);
        }
        public void AddSortingForAllSchedules(string name)
        {
            if (!FieldsForAllSchedules.Contains(name))
                FieldsForAllSchedules.Add(name);
            SortingFieldNameForAllSchedules.Add(name);
        }



        /// <summary>
        /// These mirror the shared methods. In every merged list their entries follow the shared
        /// ones, so shared fields come first in column order.
        /// </summary>
        public void AddFieldForOneSchedule(string name)
        {
            if (!FieldsForOneSchedule.Contains(name))
                FieldsForOneSchedule.Add(name);
        }
        public void AddFilterForOneSchedule(string name, ScheduleFilterType filterType, object value)
        {
            if (!FieldsForOneSchedule.Contains(name))
                FieldsForOneSchedule.Add(name);
            ScheduleFilterNameValuesForOneSchedule.Add(new ScheduleFilterNameValue
            {
                Name = name,
                ScheduleFilterType = filterType,
                Value = value
            });
        }
        public void AddGroupingForOneSchedule(string name)
        {
            if (!FieldsForOneSchedule.Contains(name))
                FieldsForOneSchedule.Add(name);
            GroupingFieldNamesForOneSchedule.Add(name);
        }
        public void AddSortingForOneSchedule(string name)
        {
            if (!FieldsForOneSchedule.Contains(name))
                FieldsForOneSchedule.Add(name);
            SortingFieldNameForOneSchedule.Add(name);
        }



        /// <summary>
        /// With an assembly, the schedule covers only that assembly's members of Category. Names
        /// that match no schedulable field are skipped without error.
        /// </summary>
        public ViewSchedule CreateSchedule(bool isItemized, string scheduleName, AssemblyInstance assemblyInstance = null)
        {
            if (Category == BuiltInCategory.INVALID)
                return null;

            ViewSchedule viewSchedule = null;
            if (assemblyInstance == null)
            {
                viewSchedule = ViewSchedule.CreateSchedule(_doc, new ElementId(Category));
            }
            else
            {
                viewSchedule = Category == BuiltInCategory.INVALID
                    ? AssemblyViewUtils.CreatePartList(_doc, assemblyInstance.Id)
                    : AssemblyViewUtils.CreateSingleCategorySchedule(_doc, assemblyInstance.Id, new ElementId(Category));
            }

            // A blank name keeps the name Revit generated.
            if (!string.IsNullOrWhiteSpace(scheduleName))
                viewSchedule.Name = scheduleName;

            // Returning here skips itemization and every queued field, filter and sort, which
            // leaves the layout to the template.
            if (!string.IsNullOrWhiteSpace(ViewTemplateName) && ScheduleViewTemplateNameElements.ContainsKey(ViewTemplateName))
            {
                viewSchedule.ViewTemplateId = ScheduleViewTemplateNameElements[ViewTemplateName]?.Id;
                return viewSchedule;
            }

            viewSchedule.Definition.IsItemized = isItemized;

            var fieldObjects = new Dictionary<string, SchedulableField>();
            // Keys are display names from GetName; when two schedulable fields share a name, only
            // the first one listed is used.
            foreach (SchedulableField field in viewSchedule.Definition.GetSchedulableFields())
            {
                var name = field.GetName(_doc);
                if (!fieldObjects.ContainsKey(name))
                    fieldObjects.Add(name, field);
            }


            var scheduleFields = new Dictionary<string, ScheduleField>();
            // Takes shared names, then per-schedule names; a name in both is added once, at its
            // first position. For example, shared {Size} and per-schedule {Size, Length} give the
            // columns Size, Length.
            foreach (var fieldName in FieldsForAllSchedules.Concat(FieldsForOneSchedule).ToList())
            {
                //adding field is case sensitive 
                if (fieldObjects.ContainsKey(fieldName) && !scheduleFields.ContainsKey(fieldName))
                {
                    SchedulableField field = fieldObjects[fieldName];
                    if (field == null)
                        continue;
                    ScheduleField scheduleField = viewSchedule.Definition.AddField(field);
                    scheduleFields.Add(fieldName, scheduleField);
                }
            }

            // Only fields that were added above can take a filter; the value's runtime type then
            // picks the filter form in AppendFilter.
            foreach (var filter in ScheduleFilterNameValuesForAllSchedules.Concat(ScheduleFilterNameValuesForOneSchedule).ToList())
            {
                if (scheduleFields.ContainsKey(filter.Name))
                {
                    ScheduleField scheduleField = scheduleFields[filter.Name];
                    AppendFilter(viewSchedule, scheduleField, filter.ScheduleFilterType, filter.Value);
                }
            }

            // Grouping fields are added before sorting fields, so they come first in the
            // definition's sort/group order and take precedence.
            foreach (var groupingFieldName in GroupingFieldNamesForAllSchedules.Concat(GroupingFieldNamesForOneSchedule).ToList())
            {
                if (scheduleFields.ContainsKey(groupingFieldName))
                {
                    ScheduleField scheduleField = scheduleFields[groupingFieldName];
                    AppendGroupField(viewSchedule, scheduleField);
                }
            }

            foreach (var sortingFieldName in SortingFieldNameForAllSchedules.Concat(SortingFieldNameForOneSchedule).ToList())
            {
                if (scheduleFields.ContainsKey(sortingFieldName))
                {
                    ScheduleField scheduleField = scheduleFields[sortingFieldName];
                    AppendSortField(viewSchedule, scheduleField);
                }
            }

            return viewSchedule;
        }
        /// <summary>
        /// Returns null for "Elevation" in any letter case and for names with no exact,
        /// case-sensitive match among the schedulable fields; otherwise adds the field as a new
        /// column.
        /// </summary>
        internal ScheduleField AppendField(ViewSchedule _viewSchedule, string fieldName)
        {
            SchedulableField schedulableField = null;
            if (!fieldName.Equals("Elevation", StringComparison.InvariantCultureIgnoreCase))
                schedulableField = _viewSchedule.Definition.GetSchedulableFields().FirstOrDefault(p => p.GetName(_doc).Equals(fieldName));
            if (schedulableField == null)
                return null;
            return _viewSchedule.Definition.AddField(schedulableField);
        }
        internal ScheduleFilter AppendFilter(ViewSchedule _viewSchedule, string fieldName, ScheduleFilterType filterType, object value)
        {
            // Searches only fields already on the schedule, in column order, by exact name; the
            // first match receives the filter.
            var scheduleField = _viewSchedule.Definition.GetFieldOrder()
                .Select(p => _viewSchedule.Definition.GetField(p))
                .FirstOrDefault(p => p.GetName() == fieldName);
            if (scheduleField == null)
                return null;

            return AppendFilter(_viewSchedule, scheduleField, filterType, value);
        }
        internal ScheduleFilter AppendFilter(ViewSchedule _viewSchedule, ScheduleField field, ScheduleFilterType filterType, object value)
        {
            ScheduleFilter filter;
            // Chooses the ScheduleFilter constructor from the runtime type of value. Null uses the
            // value-less constructor, and any other type, such as long or bool, returns null
            // without adding a filter.
            if (value is int intValue)
                filter = new ScheduleFilter(field.FieldId, filterType, intValue);
            else if (value is double doubleValue)
                filter = new ScheduleFilter(field.FieldId, filterType, doubleValue);
            else if (value is string stringValue)
                filter = new ScheduleFilter(field.FieldId, filterType, stringValue);
            else if (value is ElementId idValue)
                filter = new ScheduleFilter(field.FieldId, filterType, idValue);
            else if (value == null)
                filter = new ScheduleFilter(field.FieldId, filterType);
            else
                return null;

            _viewSchedule.Definition.AddFilter(filter);

            return filter;
        }
        internal ScheduleSortGroupField AppendSortField(ViewSchedule _viewSchedule, ScheduleField field)
        {
            // Keeps the constructor's default sort settings.
            var sortField = new ScheduleSortGroupField(field.FieldId);
            _viewSchedule.Definition.AddSortGroupField(sortField);
            return sortField;
        }
        internal ScheduleSortGroupField AppendGroupField(ViewSchedule _viewSchedule, ScheduleField field)
        {
            // Sorts the group descending, with no header row and no blank line between groups, so
            // grouping changes the row order without adding breaks.
            var sortField = new ScheduleSortGroupField(field.FieldId);
            sortField.ShowHeader = false;
            sortField.SortOrder = ScheduleSortOrder.Descending;
            sortField.ShowBlankLine = false;
            _viewSchedule.Definition.AddSortGroupField(sortField);
            return sortField;
        }
    }

    /// <summary>
    /// One queued filter request: the field name it targets, the comparison, and the value whose
    /// runtime type AppendFilter uses to pick a constructor.
    /// </summary>
    internal class ScheduleFilterNameValue
    {
        public string Name { get; set; }
        public ScheduleFilterType ScheduleFilterType { get; set; }
        public object Value { get; set; }
    }
}
