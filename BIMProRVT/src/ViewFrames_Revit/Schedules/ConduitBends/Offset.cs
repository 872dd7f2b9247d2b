/*
 * Describes the Offset schedule as fixed field, filter and sort lists drawn from
 * ConduitBendScheduleFields and read through IViewTemplate. Its fields match Kick 90's exactly, so
 * the two tables differ only in title and in which bend type the Equal filter keeps.
 */
using ViewFrames_Revit.Schedules.ViewTemplateFactory;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;

namespace ViewFrames_Revit.Schedules.ConduitBends
{
    internal class Offset : IViewTemplate
    {
        /// <summary>
        /// This property is never set, so it keeps the default false.
        /// </summary>
        public bool IsItemized { get; }

        public string ViewScheduleName { get; } = $"Offset";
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
        /// Both filters apply together. The Equal text is a separate copy of ViewScheduleName, so
        /// changing one leaves the other as it was.
        /// </summary>
        public List<Filter> Filters { get; } = new List<Filter>() {
            Filter.Build(ConduitBendScheduleFields.m_bend_description, ScheduleFilterType.NotEqual, ""),
            Filter.Build(ConduitBendScheduleFields.m_bend_type, ScheduleFilterType.Equal, "Offset")
        };
        /// <summary>
        /// The outer group is bender type with a header and blank line, then description with a
        /// blank line, then type id.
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
