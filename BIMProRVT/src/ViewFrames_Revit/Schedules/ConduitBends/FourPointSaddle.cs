/*
 * Describes the 4-Point Saddle schedule as fixed field, filter and sort lists read through
 * IViewTemplate, built from shared ConduitBendScheduleFields instances. Compared with Angled, it
 * adds the deduct column, extends the dims to A through E, drops the mark columns, and puts the
 * angle after Dim B.
 */
using ViewFrames_Revit.Schedules.ViewTemplateFactory;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;

namespace ViewFrames_Revit.Schedules.ConduitBends
{
    internal class FourPointSaddle : IViewTemplate
    {
        /// <summary>
        /// This property is never assigned, so it stays false.
        /// </summary>
        public bool IsItemized { get; }

        public string ViewScheduleName { get; } = $"4-Point Saddle";
        public List<Field> Fields { get; } = new List<Field>() {
            ConduitBendScheduleFields.m_tag_number,
            ConduitBendScheduleFields.Count,

            ConduitBendScheduleFields.m_bend_description,
            ConduitBendScheduleFields.m_bend_category_id,
            ConduitBendScheduleFields.m_bend_type,
            ConduitBendScheduleFields.m_bend_deduct,
            ConduitBendScheduleFields.m_bend_dim_a,
            ConduitBendScheduleFields.m_bend_dim_b,
            ConduitBendScheduleFields.m_bend_angle_1,
            ConduitBendScheduleFields.m_bend_dim_c,
            ConduitBendScheduleFields.m_bend_dim_d,
            ConduitBendScheduleFields.m_bend_dim_e,

            ConduitBendScheduleFields.Level,
            ConduitBendScheduleFields.m_bend_bender_type,
            ConduitBendScheduleFields.m_bend_type_id,
            ConduitBendScheduleFields.m_size,
        };
        /// <summary>
        /// The row set is the intersection of the two filters. The Equal text matches
        /// ViewScheduleName, but as its own literal.
        /// </summary>
        public List<Filter> Filters { get; } = new List<Filter>() {
            Filter.Build(ConduitBendScheduleFields.m_bend_description, ScheduleFilterType.NotEqual, ""),
            Filter.Build(ConduitBendScheduleFields.m_bend_type, ScheduleFilterType.Equal, "4-Point Saddle")
        };
        /// <summary>
        /// These are the same three nested levels as the other bend templates: bender type with a
        /// header, description, then type id.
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
