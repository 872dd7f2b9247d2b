/*
 * Creates one assembly schedule view and builds it up column by column. Each constructor picks the
 * schedule kind (part list or single-category), detaches any view template, strips every default
 * field and sets the name. The Append methods then add fields and record them in _fields. Filters
 * and sort/group levels are accepted only for fields in that list, so fields must be appended
 * before them. A list of the document's parameter elements, taken once at construction, resolves
 * shared parameters by GUID. The formatting methods adjust the title text type, the title row
 * height and cell alignment.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames_Revit.Schedules
{
    /// <summary>
    /// Manager of all the Part List Schedules to be created in the current document.
    /// </summary>
    class ScheduleManager
    {
        public string Name { get; private set; }
        public BuiltInCategory Category { get; private set; }
        /// <summary>
        /// The schedule view that every method edits; a constructor assigns it once and nothing
        /// replaces it.
        /// </summary>
        private ViewSchedule _schedule { get; }
        /// <summary>
        /// Fields added through the Append methods, in call order; AppendFilter and both sort/group
        /// methods return null for any field not in this list.
        /// </summary>
        private List<ScheduleField> _fields;
        private List<ScheduleFilter> _filters;
        private List<ScheduleSortGroupField> _sortGroupFields;
        /// <summary>
        /// Every ParameterElement in the document at the moment the manager was built; a shared
        /// parameter created later is not found by the GUID overload.
        /// </summary>
        private List<ParameterElement> _parameterElts;

        /// <summary>
        /// Shared setup that both constructors chain to, so the lists exist and the parameter
        /// snapshot is taken before the schedule is created.
        /// </summary>
        private ScheduleManager(Document doc)
        {
            _fields = new List<ScheduleField>();
            _filters = new List<ScheduleFilter>();
            _sortGroupFields = new List<ScheduleSortGroupField>();

            _parameterElts = new FilteredElementCollector(doc)
                .OfClass(typeof(ParameterElement))
                .Cast<ParameterElement>()
                .ToList();
        }

        /// <summary>
        /// Category INVALID selects a part list of the assembly's members; any other category makes
        /// a schedule limited to that category.
        /// </summary>
        internal ScheduleManager(Document doc, string name, AssemblyInstance assembly,
            BuiltInCategory category)
            : this(doc)
        {
            Name = name;
            Category = category;

            if (Category == BuiltInCategory.INVALID) // Part List option
                _schedule = AssemblyViewUtils.CreatePartList(doc, assembly.Id);
            else // Multi option
                _schedule = AssemblyViewUtils.CreateSingleCategorySchedule(doc,
                    assembly.Id, new ElementId(Category));
            // Clears an applied view template so that the field, filter and sort settings made on
            // this schedule take effect instead of the template's.
            if (_schedule.ViewTemplateId != ElementId.InvalidElementId)
                _schedule.ViewTemplateId = ElementId.InvalidElementId;

            // Remove all fields in order to manually order the ones to be included
            foreach (ScheduleFieldId fieldID in _schedule.Definition.GetFieldOrder().ToList())
                _schedule.Definition.RemoveField(fieldID);

            // 'Schedule Level' schedules renamed intrinsically by 'Production Sheet Schedules' class
            _schedule.Name = Name;
        }

        /// <summary>
        /// Alternative constructor for Sheet Listings
        /// </summary>
        internal ScheduleManager(Document doc, string name, string spoolName,
            AssemblyInstance assembly)
            : this(doc)
        {
            // Chooses the schedule kind from the assembly members; Category is not set by this
            // constructor.
            Name = name;

            // Below 2019 this always falls back to a part list.
            if (ObroLix.HELPERS.Application.FabPro1.RevitSubVersionNumber >= 2019)
            {
                // Each flag stays true only while every counted member is a fabrication part of
                // that one category; both start true, so an assembly with no counted members gets
                // a pipework schedule.
                bool planePart = true;
                bool planeCurve = true;

                foreach (var memberId in assembly.GetMemberIds())
                {
                    var member = doc.GetElement(memberId);
                    // Members without a category, or whose category is in the excluded set, leave
                    // both flags untouched.
                    if (member.Category != null &&
                        !CategoryHelpers.InvalidCatsForCalcs.Contains(
                            (BuiltInCategory)member.Category.Id.GetValue_Integer()))
                    {
                        if (member is FabricationPart fabPart)
                        {
                            // A pipework part clears planeCurve, a ductwork part clears planePart,
                            // and any other fabrication category clears both; one pipework part
                            // plus one ductwork part therefore ends in a part list.
                            if (fabPart.Category.Id.GetValue_Integer() !=
                                (int) BuiltInCategory.OST_FabricationPipework)
                                planePart = false;
                            if (fabPart.Category.Id.GetValue_Integer() !=
                                (int) BuiltInCategory.OST_FabricationDuctwork)
                                planeCurve = false;
                        }
                        else
                        {
                            planePart = false;
                            planeCurve = false;
                        }

                    }
                }

                // Pipework wins when both flags are still true, which happens only when no member
                // was counted.
                if (planePart)
                    _schedule = AssemblyViewUtils.CreateSingleCategorySchedule(doc,
                        assembly.Id, new ElementId(BuiltInCategory.OST_FabricationPipework));
                else
                {
                    if (planeCurve)
                        _schedule = AssemblyViewUtils.CreateSingleCategorySchedule(doc,
                            assembly.Id, new ElementId(BuiltInCategory.OST_FabricationDuctwork));
                    else
                        _schedule = AssemblyViewUtils.CreatePartList(doc, assembly.Id);
                }
            }
            else
                _schedule = AssemblyViewUtils.CreatePartList(doc, assembly.Id);


            // Applies the same template and field reset as the category constructor, so both start
            // from an empty definition.
            if (_schedule.ViewTemplateId != ElementId.InvalidElementId)
                _schedule.ViewTemplateId = ElementId.InvalidElementId;

            // Remove all fields in order to manually order the ones to be included
            foreach (ScheduleFieldId fieldID in _schedule.Definition.GetFieldOrder().ToList())
                _schedule.Definition.RemoveField(fieldID);

			// 'Schedule Level' schedules renamed intrinsically by 'Production Sheet Schedules' class
            _schedule.Name = Name;
        }

        internal void SetShowTitle(bool showTitle) =>
            this._schedule.Definition.ShowTitle = showTitle;

        internal void SetShowHeaders(bool showHeaders) =>
            this._schedule.Definition.ShowHeaders = showHeaders;

        /// <summary>
        /// Adds the first schedulable field whose display name equals parameterName and returns it;
        /// when nothing matches it returns null and records nothing.
        /// </summary>
        public ScheduleField AppendInstanceParameterField(Document currentDocument, 
            string parameterName, string headerName, bool isHidden = false,
            ScheduleHorizontalAlignment horizontalAlignment = ScheduleHorizontalAlignment.Left, 
            double width = 1)
        {
            ScheduleField newScheduleField = null;

            // Names are compared exactly, so a different casing or a renamed parameter yields
            // null.
            var instanceField = _schedule.Definition.GetSchedulableFields().FirstOrDefault(f => f.GetName(currentDocument) == parameterName);

            if (instanceField != null)
            {
                var fieldID = instanceField.ParameterId;

                // Because the constructor removed all default fields, columns appear in the order
                // the Append calls are made.
                newScheduleField = _schedule.Definition?.AddField(instanceField);
                newScheduleField.ColumnHeading = headerName;
                newScheduleField.IsHidden = isHidden;
                _fields.Add(newScheduleField);

                newScheduleField.HorizontalAlignment = horizontalAlignment;
                // width scales the default column width rather than setting it: a width of 1.5
                // makes a default-width column half again as wide.
                newScheduleField.GridColumnWidth *= width;
            }

            return newScheduleField;
        }

        /// <summary>
        /// A visible field, in the form the schedule builders call it.
        /// </summary>
        public ScheduleField AppendInstanceParameterField(Document currentDocument, string parameterName, string headerName,
            ScheduleHorizontalAlignment horizontaAlignment, double columnWidthInInches = 1)
        {
            // columnWidthInInches is forwarded as the width multiplier of the main overload, not
            // as an absolute width.
            return AppendInstanceParameterField(currentDocument, parameterName, headerName, false, horizontaAlignment, columnWidthInInches);
        }

        /// <summary>
        /// Creates a field based on a shared parameter
        /// </summary>
        public ScheduleField AppendInstanceParameterField(Document currentDocument,
            Guid parameterGuid, string headerName, bool isHidden,
            ScheduleHorizontalAlignment horizontalAlignment = ScheduleHorizontalAlignment.Left,
            double columnWidthOptionalMultiplier = 1)
        {
            ScheduleField newScheduleField = null;
            var instanceFields = _schedule.Definition.GetSchedulableFields();

            // The GUID is resolved through the snapshot taken at construction; if no shared
            // parameter element there has that GUID, the method returns null without adding a
            // field.
            var _spe = _parameterElts.FirstOrDefault(
                pe => pe is SharedParameterElement h && h.GuidValue == parameterGuid)
                as SharedParameterElement;
            if (_spe is null) return null;

            // The field is matched by parameter id, so a shared parameter that is not schedulable
            // for this schedule's category yields null.
            SchedulableField instanceField = instanceFields.FirstOrDefault(
                f => f.ParameterId == _spe.Id);

            if (instanceField != null)
            {
                newScheduleField = _schedule.Definition.AddField(instanceField);
                newScheduleField.ColumnHeading = headerName;
                newScheduleField.IsHidden = isHidden;
                _fields.Add(newScheduleField);

                // The storage type is read from the first element shown in this schedule that
                // carries the parameter.
                var sharedParam = new FilteredElementCollector(currentDocument, _schedule.Id)
                    .WhereElementIsNotElementType()
                    .Select(e => e.get_Parameter(parameterGuid))
                    .FirstOrDefault(p => p != null);
                var t = sharedParam?.StorageType;

                newScheduleField.HorizontalAlignment = horizontalAlignment;
                // The multiplier applies only to text and element-id parameters: with a multiplier
                // of 2 a text column doubles while a numeric column keeps its width. If no element
                // carries the parameter, t is null and the width is unchanged.
                if (t == StorageType.String || t == StorageType.ElementId)
                    newScheduleField.GridColumnWidth *= columnWidthOptionalMultiplier;
            }

            return newScheduleField;
        }

        /// <summary>
        /// Adds the built-in parameter directly by id without checking it against the schedulable
        /// fields; a null header keeps the default heading.
        /// </summary>
        internal ScheduleField AppendInstanceParameterField(BuiltInParameter parameter, bool isHidden, string header = null)
        {
            ScheduleField newScheduleField = 
                _schedule.Definition
                   .AddField(new SchedulableField(ScheduleFieldType.Instance, new ElementId(parameter)));
            newScheduleField.IsHidden = isHidden;
            if (header != null)
                newScheduleField.ColumnHeading = header;
            _fields.Add(newScheduleField);

            return newScheduleField;
        }

        /// <summary>
        /// Accepts only fields appended through this manager; a value of an unsupported type
        /// returns null and adds nothing.
        /// </summary>
        internal ScheduleFilter AppendFilter(ScheduleField field,
            ScheduleFilterType filterType, object value)
        {
            if (!_fields.Contains(field))
                return null;

            ScheduleFilter newFilter;
            // The value's runtime type picks the constructor overload, so a long or float value,
            // being neither int nor double, returns null.
            if (value is int valueInt)
                newFilter = new ScheduleFilter(field.FieldId, filterType, valueInt);
            else if (value is double valueDouble)
                newFilter = new ScheduleFilter(field.FieldId, filterType, valueDouble);
            else if (value is string valueString)
                newFilter = new ScheduleFilter(field.FieldId, filterType, valueString);
            else if (value is ElementId valueElementId)
                newFilter = new ScheduleFilter(field.FieldId, filterType, valueElementId);
            else if (value == null)
                newFilter = new ScheduleFilter(field.FieldId, filterType);
            else
                return null;

            // Filters are added in call order and kept in _filters alongside the definition.
            _schedule.Definition.AddFilter(newFilter);
            _filters.Add(newFilter);

            return newFilter;
        }

        /// <summary>
        /// Adds a sort level with default settings; levels apply in the order they are appended,
        /// and the first one is the primary sort.
        /// </summary>
        internal ScheduleSortGroupField AppendSortGroupField(ScheduleField field)
        {
            if (!_fields.Contains(field))
                return null;

            var newSortGroupField = new ScheduleSortGroupField(field.FieldId);
            _schedule.Definition.AddSortGroupField(newSortGroupField);
            _sortGroupFields.Add(newSortGroupField);

            return newSortGroupField;
        }

        /// <summary>
        /// Works like AppendSortGroupField but makes a grouping level: descending, with a header
        /// row and a blank line after each group.
        /// </summary>
        internal ScheduleSortGroupField AppendGroupField(ScheduleField field)
        {
            if (!_fields.Contains(field))
                return null;

            var newSortGroupField = new ScheduleSortGroupField(field.FieldId);
            newSortGroupField.ShowHeader = true;
            newSortGroupField.SortOrder = ScheduleSortOrder.Descending;
            newSortGroupField.ShowBlankLine = true;

            _schedule.Definition.AddSortGroupField(newSortGroupField);
            _sortGroupFields.Add(newSortGroupField);

            return newSortGroupField;
        }

        internal ViewSchedule GetViewSchedule(Document doc) => _schedule;


        /// <summary>
        /// Moves the title onto a named text note type, sets that type's size and boldness, then
        /// sets the height of the title row.
        /// </summary>
        internal void SetTitleSizeAndTitleRowHeight (Document currentDocument, double size, bool bold, double height)
        {
            var scheduleTitleTextNoteType = currentDocument.GetElement(_schedule.TitleTextTypeId);
            // Gets or creates the named type, passing the current title type id; because the type
            // is shared by name, changing its size or boldness also changes any other schedule
            // whose title uses it.
            var newOrExistingTextNoteType = TextNoteTypeHelper.GetTextNoteType(currentDocument, "FabProScheduleTitleTextNoteType", _schedule.TitleTextTypeId);

            // Parameters are looked up by display name; Bold takes an integer, 1 for bold and 0
            // for regular.
            newOrExistingTextNoteType.LookupParameter("Text Size").Set(size);
            newOrExistingTextNoteType.LookupParameter("Bold").Set(bold ? 1 : 0);

            _schedule.TitleTextTypeId = newOrExistingTextNoteType.Id;

            var tableData = _schedule.GetTableData();
            // Section 0 is the table's header section, and its first row holds the title.
            var firstSection = tableData.GetSectionData(0);
            firstSection.SetRowHeight(firstSection.FirstRowNumber, height);
        }

        /// <summary>
        /// Centers the first-column cell of the first three rows in every section of the table.
        /// </summary>
        internal void CenterAllTitlesInSchedule()
        {
            // center all headers
            var tableData = _schedule.GetTableData();
            var numSections = tableData.NumberOfSections;
            for (var i = 0; i < numSections; i++)
            {
                var section = tableData.GetSectionData(i);
                for (var j = 0; j < 3; j++) // incase there is a section with more than 1  row
                {
                    // Any failure on a row, such as a row past the end of a short section, is
                    // logged and the loop moves on to the next row.
                    try
                    {
                        var headerRowCurrentCellStyle =
                            section.GetTableCellStyle(section.FirstRowNumber + j, section.FirstColumnNumber);
                        // The returned style is either the same object, when already centered, or
                        // a centered copy, and it is written back either way.
                        var centeredTableCellStyle =
                            TableCellStyleHelper.GetCenteredTableCellStyle(headerRowCurrentCellStyle);
                        section.SetCellStyle(section.FirstRowNumber + j,
                            section.FirstColumnNumber, centeredTableCellStyle);
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
        }
    }
}
