/*
 * Describes the Kick 90 schedule for the template factory as fixed lists of shared
 * ConduitBendScheduleFields entries. Its field list is identical to Offset's, with Mark 1 and Mark
 * 2 followed by Dim A to Dim D and the angle after Dim B. It differs only in its name and its bend
 * type filter text.
 */
using ViewFrames_Revit.Schedules.ViewTemplateFactory;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;

namespace ViewFrames_Revit.Schedules.ConduitBends
{
    internal class Kick90 : IViewTemplate
    {
        /// <summary>
        /// This property is get-only with no initializer, so it reads false.
        /// </summary>
        public bool IsItemized { get; }

        public string ViewScheduleName { get; } = $"Kick 90";
        public List<Field> Fields { get; } = new List<Field>() {
            ConduitBendScheduleFields.m_tag_number,
            ConduitBendScheduleFields.Count,

            ConduitBendScheduleFields.m_bend_description,
            ConduitBendScheduleFields.m_bend_category_id,
            ConduitBendScheduleFields.m_bend_type,
            ConduitBendScheduleFields.m_bend_mark_1,
            ConduitBendScheduleFields.m_bend_mark_2,
            ConduitBendScheduleFields.m_bend_dim_a,
            ConduitBendScheduleFields.m_bend_dim_b,
            ConduitBendScheduleFields.m_bend_angle_1,
            ConduitBendScheduleFields.m_bend_dim_c,
            ConduitBendScheduleFields.m_bend_dim_d,

            ConduitBendScheduleFields.Level,
            ConduitBendScheduleFields.m_bend_bender_type,
            ConduitBendScheduleFields.m_bend_type_id,
            ConduitBendScheduleFields.m_size,
        };
        /// <summary>
        /// Rows must pass both filters. The Equal text duplicates ViewScheduleName but is not
        /// linked to it.
        /// </summary>
        public List<Filter> Filters { get; } = new List<Filter>() {
            Filter.Build(ConduitBendScheduleFields.m_bend_description, ScheduleFilterType.NotEqual, ""),
            Filter.Build(ConduitBendScheduleFields.m_bend_type, ScheduleFilterType.Equal, "Kick 90")
        };
        /// <summary>
        /// Grouping runs from bender type, shown with a header, through description down to type
        /// id, and no level adds a footer.
        /// </summary>
        public List<SortGroupField> SortGroupFields { get; } = new List<SortGroupField>() {
            SortGroupField.BuildWithoutFooter(ConduitBendScheduleFields.m_bend_bender_type, ScheduleSortOrder.Ascending, showHeader: true, showBlankLine: true),
            SortGroupField.BuildWithoutFooter(ConduitBendScheduleFields.m_bend_description, ScheduleSortOrder.Ascending, showHeader: false, showBlankLine: true),
            SortGroupField.BuildWithoutFooter(ConduitBendScheduleFields.m_bend_type_id, ScheduleSortOrder.Ascending, showHeader: false, showBlankLine: false),
        };

        public bool ShowViewTitleName => true;
        public bool ShowHeaders => true;

    }
}
