/*
 * Builds schedule view templates from IViewTemplate descriptions and caches them by schedule name,
 * so each name is resolved once per factory. GetViewTemplate runs inside a transaction and first
 * reuses any template already in the document with that name. Otherwise it creates a temporary
 * schedule of the given category and adds fields, then filters and sort/group levels. It then sets
 * the title text type, turns the schedule into a template and deletes the temporary schedule.
 * Filters and sorting look fields up in SchedulesAndTheirFields, which addFields fills, so that
 * order of steps is required.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Annotations;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    internal class ViewTemplateFactory
    {
        internal Document Doc { get; }
        /// <summary>
        /// Cache of templates keyed by ViewScheduleName; once an entry is added, every later call
        /// returns it whatever category is passed.
        /// </summary>
        private Dictionary<string, View> modelViewTemplates { get; } = new Dictionary<string, View>();

        /// <summary>
        /// Fields added per template name by addFields; a template reused from the document gets no
        /// entry here.
        /// </summary>
        internal Dictionary<string, List<ScheduleField>> SchedulesAndTheirFields { get; } =
            new Dictionary<string, List<ScheduleField>>();

        internal ViewTemplateFactory(Document doc)
        {
            this.Doc = doc;
        }

        internal View GetViewTemplate(IViewTemplate viewTemplate, BuiltInCategory scheduleCategory)
        {
            View template = null;
            TransactionUtils.WrapInTransaction(Doc, () =>
            {
                // The cache check and any build happen inside one transaction, since building
                // creates and deletes elements.
                if (!modelViewTemplates.ContainsKey(viewTemplate.ViewScheduleName))
                {
                    View viewTemplateToUse =
                        this.getExistingViewTemplate(viewTemplate)
                        ?? this.buildNewViewTemplate(viewTemplate, scheduleCategory);
                    modelViewTemplates.Add(viewTemplate.ViewScheduleName, viewTemplateToUse);
                }

                template = this.modelViewTemplates[viewTemplate.ViewScheduleName];
            }, "Build View Template " + viewTemplate.ViewScheduleName);


            // A null template is logged and still returned, so callers must handle null.
            if (template == null)
                Log.Instance.Error("Unable to retrieve View Template: " + viewTemplate.ViewScheduleName);
            return template;
        }

        private View getExistingViewTemplate(IViewTemplate viewTemplate)
        {
            // Only schedule templates are considered, and the first one with an exactly matching
            // name is used.
            return new FilteredElementCollector(this.Doc)
                .OfCategory(BuiltInCategory.OST_Schedules)
                .OfType<ViewSchedule>()
                .FirstOrDefault(x => x.IsTemplate && x.Name == viewTemplate.ViewScheduleName);
        }

        private View buildNewViewTemplate(IViewTemplate viewTemplate, BuiltInCategory scheduleCategory)
        {
            ElementId elementId = new ElementId(scheduleCategory);
            // This schedule is temporary and exists only to carry the settings that the template
            // copies.
            ViewSchedule viewSchedule = ViewSchedule.CreateSchedule(this.Doc, elementId);
            viewSchedule.Definition.ShowTitle = viewTemplate.ShowViewTitleName;
            viewSchedule.Definition.ShowHeaders = viewTemplate.ShowHeaders;

            this.addFields(viewSchedule, viewTemplate);
            this.addFilters(viewSchedule, viewTemplate);
            this.addSortingAndGrouping(viewSchedule, viewTemplate);
            this.format(viewSchedule);

            View result = viewSchedule.CreateViewTemplate();
            result.Name = viewTemplate.ViewScheduleName;

            // Deleting the temporary schedule leaves only the template, which was created from it
            // as a separate view.
            this.Doc.Delete(viewSchedule.Id);

            return result;
        }

        private void addFields(ViewSchedule viewSchedule, IViewTemplate viewTemplate)
        {
            // The entry is created even when there are no fields, so addFilters and
            // addSortingAndGrouping can index it without a missing key.
            if (!this.SchedulesAndTheirFields.ContainsKey(viewTemplate.ViewScheduleName))
                this.SchedulesAndTheirFields[viewTemplate.ViewScheduleName] = new List<ScheduleField>();

            if ((viewTemplate.Fields?.Count ?? 0) == 0)
                return;

            IList<SchedulableField> schedulableFields = viewSchedule.Definition.GetSchedulableFields();
            foreach (Field field in viewTemplate.Fields)
            {
                // A parameter that is not schedulable for this category is skipped without a log
                // entry; any filter or sort level that names it is logged later.
                SchedulableField instanceField = schedulableFields.FirstOrDefault(f => f.GetName(this.Doc) == field.ParameterName);
                if (instanceField == null)
                    continue;

                ElementId elementId = instanceField.ParameterId;
                ScheduleField newScheduleField = viewSchedule.Definition?.AddField(instanceField);
                newScheduleField.ColumnHeading = field.Heading;
                newScheduleField.IsHidden = field.IsHidden;
                newScheduleField.HorizontalAlignment = field.HorizontalAlignment;

                this.SchedulesAndTheirFields[viewTemplate.ViewScheduleName].Add(newScheduleField);
            }
        }

        private void addFilters(ViewSchedule viewSchedule, IViewTemplate viewTemplate)
        {
            List<ScheduleField> fields = this.SchedulesAndTheirFields[viewTemplate.ViewScheduleName];
            foreach (Filter iFilter in viewTemplate.Filters)
            {
                // Fields are matched on their name, not their column heading.
                ScheduleField scheduleField = fields.FirstOrDefault(x => x.GetName() == iFilter.Field.ParameterName);
                if (scheduleField == null)
                {
                    Log.Instance.Error("Cannot add filter for parameter \"" + iFilter.Field.ParameterName + "\" to schedule \"" + viewTemplate.ViewScheduleName + "\" as parameter has not been added as a field.");
                    continue;
                }

                // The value's runtime type picks the setter; a value of any other type leaves the
                // filter without a value.
                ScheduleFilter scheduleFilter = new ScheduleFilter(scheduleField.FieldId, iFilter.FilterType);
                if (iFilter.Value == null)
                    scheduleFilter.SetNullValue();
                else
                {
                    object value = iFilter.Value;
                    if (value is int valueInt)
                        scheduleFilter.SetValue(valueInt);
                    else if (value is double valueDouble)
                        scheduleFilter.SetValue(valueDouble);
                    else if (value is string valueString)
                        scheduleFilter.SetValue(valueString);
                    else if (value is ElementId valueElementId)
                        scheduleFilter.SetValue(valueElementId);
                }

                viewSchedule.Definition.AddFilter(scheduleFilter);
            }
        }

        private void addSortingAndGrouping(ViewSchedule viewSchedule, IViewTemplate viewTemplate)
        {
            List<ScheduleField> fields = this.SchedulesAndTheirFields[viewTemplate.ViewScheduleName];
            foreach (SortGroupField iSortGroupField in viewTemplate.SortGroupFields)
            {
                ScheduleField scheduleField = fields.FirstOrDefault(x => x.GetName() == iSortGroupField.Field.ParameterName);
                if (scheduleField == null)
                {
                    Log.Instance.Error("Cannot add sorting/grouping for parameter \"" + iSortGroupField.Field.ParameterName + "\" to schedule \"" + viewTemplate.ViewScheduleName + "\" as parameter has not been added as a field.");
                    continue;
                }

                ScheduleSortGroupField scheduleSortGroupField = new ScheduleSortGroupField(scheduleField.FieldId);
                scheduleSortGroupField.SortOrder = iSortGroupField.SortOrder;
                scheduleSortGroupField.ShowBlankLine = iSortGroupField.ShowBlankLine;
                scheduleSortGroupField.ShowFooter = iSortGroupField.ShowFooter;
                // Footer count and footer title are copied only when the footer is shown.
                if (iSortGroupField.ShowFooter)
                {
                    scheduleSortGroupField.ShowFooterCount = iSortGroupField.ShowFooterCount;
                    scheduleSortGroupField.ShowFooterTitle = iSortGroupField.ShowFooterTitle;
                }

                scheduleSortGroupField.ShowHeader = iSortGroupField.ShowHeader;
                viewSchedule.Definition.AddSortGroupField(scheduleSortGroupField);
            }

            // When IsItemized is false, elements that share the same sorted values appear on one
            // row.
            viewSchedule.Definition.IsItemized = viewTemplate.IsItemized;
        }

        private void format(ViewSchedule viewSchedule)
        {
            // Reuses or creates the same named title text type as ScheduleManager's title
            // formatting, so both kinds of schedule share it.
            var newOrExistingViewScheduleTitleTextNoteType = TextNoteTypeHelper.GetTextNoteType(Doc, "FabProScheduleTitleTextNoteType", viewSchedule.TitleTextTypeId);
            viewSchedule.TitleTextTypeId = newOrExistingViewScheduleTitleTextNoteType.Id;
        }
    }
}
