/*
 * Describes the Angled Bend schedule as fixed lists of fields, filters and sort/group levels that
 * the template factory reads through IViewTemplate. Every entry is a shared static instance from
 * ConduitBendScheduleFields. Each field named by a filter or sort level also sits in Fields.
 */
using ViewFrames_Revit.Schedules.ViewTemplateFactory;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;

namespace ViewFrames_Revit.Schedules.ConduitBends
{
    internal class Angled : IViewTemplate
    {
        /// <summary>
        /// This property has no initializer or setter, so it always reads false.
        /// </summary>
        public bool IsItemized { get; }

        public string ViewScheduleName { get; } = $"Angled Bend";
        /// <summary>
        /// Unlike the other bend templates, this one puts Mark 1 between Dim A and Dim B, lists no
        /// Dim D, and places type id before Level.
        /// </summary>
        public List<Field> Fields { get; } = new List<Field>() {
            ConduitBendScheduleFields.m_tag_number,
            ConduitBendScheduleFields.Count,

            ConduitBendScheduleFields.m_bend_description,
            ConduitBendScheduleFields.m_bend_category_id,
            ConduitBendScheduleFields.m_bend_type,
            ConduitBendScheduleFields.m_bend_dim_a,
            ConduitBendScheduleFields.m_bend_mark_1,
            ConduitBendScheduleFields.m_bend_dim_b,
            ConduitBendScheduleFields.m_bend_dim_c,
            ConduitBendScheduleFields.m_bend_angle_1,

            ConduitBendScheduleFields.m_bend_type_id,
            ConduitBendScheduleFields.Level,
            ConduitBendScheduleFields.m_bend_bender_type,
            ConduitBendScheduleFields.m_size,
        };
        /// <summary>
        /// The Equal text repeats ViewScheduleName as a separate literal, so renaming the schedule
        /// does not change which bend type it selects.
        /// </summary>
        public List<Filter> Filters { get; } = new List<Filter>() {
            Filter.Build(ConduitBendScheduleFields.m_bend_description, ScheduleFilterType.NotEqual, ""),
            Filter.Build(ConduitBendScheduleFields.m_bend_type, ScheduleFilterType.Equal, "Angled Bend")
        };
        /// <summary>
        /// Levels nest in list order: bender type is the outer group and shows a header, then
        /// description, then type id, and none of them adds a footer.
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
