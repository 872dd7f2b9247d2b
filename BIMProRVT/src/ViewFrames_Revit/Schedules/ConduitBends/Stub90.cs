/*
 * Defines the Stub 90 conduit bend schedule: its name, the fields it shows, filters that keep only
 * Stub 90 bends at ninety degrees with a description, and its sorting and grouping. All lists are
 * built once per instance and exposed through get-only properties.
 */
using System.Collections.Generic;
using ViewFrames_Revit.Schedules.ViewTemplateFactory;

namespace ViewFrames_Revit.Schedules.ConduitBends
{
   internal class Stub90 : IViewTemplate
    {
        public string ViewScheduleName { get; } = "Stub 90";
        public List<Field> Fields { get; } = new List<Field>() 
		{
            ConduitBendScheduleFields.m_tag_number,
            ConduitBendScheduleFields.Count,
            ConduitBendScheduleFields.m_bend_description,    
            ConduitBendScheduleFields.m_bend_category_id,
            ConduitBendScheduleFields.m_bend_type,
            ConduitBendScheduleFields.m_bend_mark_1,
            ConduitBendScheduleFields.m_bend_deduct,
            ConduitBendScheduleFields.m_bend_dim_a,
            ConduitBendScheduleFields.m_bend_dim_b,
            ConduitBendScheduleFields.m_bend_angle_1,
            ConduitBendScheduleFields.m_bend_type_id,
            ConduitBendScheduleFields.Level,
            ConduitBendScheduleFields.m_bend_bender_type,
            ConduitBendScheduleFields.m_size

        };

        /// <summary>
        /// Rows with an empty bend description are dropped, and only rows whose bend type reads
        /// exactly Stub 90 are kept.
        /// </summary>
        public List<Filter> Filters { get; } = new List<Filter>()
        {
            Filter.Build(ConduitBendScheduleFields.m_bend_description,Autodesk.Revit.DB.ScheduleFilterType.NotEqual,""),
            Filter.Build(ConduitBendScheduleFields.m_bend_type,Autodesk.Revit.DB.ScheduleFilterType.Equal,"Stub 90"),
            Filter.Build(ConduitBendScheduleFields.m_bend_angle_1,Autodesk.Revit.DB.ScheduleFilterType.Equal,
                90 * System.Math.PI / 180  )
        };

        /// <summary>
        /// Rows sort ascending by bender type, then description, then bend type id.
        /// </summary>
        public List<SortGroupField> SortGroupFields { get; } = new List<SortGroupField>()
        {
            SortGroupField.BuildWithoutFooter(ConduitBendScheduleFields.m_bend_bender_type, Autodesk.Revit.DB.ScheduleSortOrder.Ascending, true, true),
            SortGroupField.BuildWithoutFooter(ConduitBendScheduleFields.m_bend_description, Autodesk.Revit.DB.ScheduleSortOrder.Ascending, false, true),
            SortGroupField.BuildWithoutFooter(ConduitBendScheduleFields.m_bend_type_id, Autodesk.Revit.DB.ScheduleSortOrder.Ascending, false, false)
        };

        public bool ShowViewTitleName { get; } = true;
        public bool ShowHeaders { get; } = true;

		/// <summary>
		/// Has no initializer, so it is always false.
		/// </summary>
		public bool IsItemized { get; }
	}
}
