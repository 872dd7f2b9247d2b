/*
 * Describes the 3-Point Saddle schedule as fixed lists of shared ConduitBendScheduleFields entries
 * that the template factory reads through IViewTemplate. It matches 4-Point Saddle except that it
 * stops at Dim D, leaving out Dim E.
 */
using ViewFrames_Revit.Schedules.ViewTemplateFactory;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;

namespace ViewFrames_Revit.Schedules.ConduitBends
{
    internal class ThreePointSaddle : IViewTemplate
    {
        /// <summary>
        /// Nothing assigns this property, so it reads false.
        /// </summary>
        public bool IsItemized { get; }

        public string ViewScheduleName { get; } = $"3-Point Saddle";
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

            ConduitBendScheduleFields.Level,
            ConduitBendScheduleFields.m_bend_bender_type,
            ConduitBendScheduleFields.m_bend_type_id,
            ConduitBendScheduleFields.m_size,
        };
        /// <summary>
        /// Only rows that pass both filters appear. The Equal text repeats ViewScheduleName as a
        /// separate literal.
        /// </summary>
        public List<Filter> Filters { get; } = new List<Filter>() {
            Filter.Build(ConduitBendScheduleFields.m_bend_description, ScheduleFilterType.NotEqual, ""),
            Filter.Build(ConduitBendScheduleFields.m_bend_type, ScheduleFilterType.Equal, "3-Point Saddle")
        };
        /// <summary>
        /// The sort levels nest the same way as in every bend template: bender type with a header,
        /// then description, then type id, and none has a footer.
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
