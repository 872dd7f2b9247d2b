/*
 * Holds the column definitions shared by all five conduit bend templates. Each one is built once
 * by Field.Build when the class is first used, and the templates then reuse it by reference in
 * their Fields, Filters and SortGroupFields lists. Most entries wrap a property definition from
 * PropDefs.BIMPro, while Count and Level are passed by plain name. Each call fixes a calculated
 * flag and a horizontal alignment, and some also set a heading.
 */
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using ViewFrames_Revit.Schedules.ViewTemplateFactory;
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData;

namespace ViewFrames_Revit.Schedules.ConduitBends
{
    internal static class ConduitBendScheduleFields
    {

        /// <summary>
        /// Every template in this namespace lists this field first. It is not calculated and is
        /// centered.
        /// </summary>
        internal static Field m_tag_number { get; } = Field.Build(
            PropDefs.BIMPro.m_tag_number, 
            isCalculated: false, 
            alignment: ScheduleHorizontalAlignment.Center);

        internal static Field m_size { get; } = Field.Build(
            PropDefs.BIMPro.m_size, 
            isCalculated: true, 
            alignment: ScheduleHorizontalAlignment.Left);

        /// <summary>
        /// Built from the string "Count" rather than a PropDefs entry and not calculated. Level,
        /// further down, is the other name-only field, and it is calculated.
        /// </summary>
        internal static Field Count { get; } = Field.Build(
            "Count", 
            isCalculated: false, 
            alignment: ScheduleHorizontalAlignment.Center);

        /// <summary>
        /// Every template filters on this field with NotEqual and uses it as the middle sort level,
        /// so a change here reaches both.
        /// </summary>
        internal static Field m_bend_description { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_description,
            isCalculated: true,
            alignment: ScheduleHorizontalAlignment.Left);

        internal static Field m_bend_category_id { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_category_id,
            isCalculated: true,
            alignment: ScheduleHorizontalAlignment.Left);
        
        /// <summary>
        /// Each template selects its rows with an Equal filter on this field against its own bend
        /// name.
        /// </summary>
        internal static Field m_bend_type { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_type,
            isCalculated: true,
            alignment: ScheduleHorizontalAlignment.Left);

        /// <summary>
        /// Marks 1 to 4 share one pattern: they are not calculated, are centered, and have a
        /// heading that spells out the number.
        /// </summary>
        internal static Field m_bend_mark_1 { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_mark_1,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Mark 1");

        internal static Field m_bend_mark_2 { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_mark_2,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Mark 2");

        internal static Field m_bend_mark_3 { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_mark_3,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Mark 3");

        internal static Field m_bend_mark_4 { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_mark_4,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Mark 4");

        /// <summary>
        /// Only the 3-Point and 4-Point Saddle templates list this field.
        /// </summary>
        internal static Field m_bend_deduct { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_deduct,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Deduct");

        /// <summary>
        /// The dim fields follow the mark pattern, and each template takes a different subset.
        /// Angled lists A to C, Kick 90, Offset and 3-Point Saddle list A to D, and 4-Point Saddle
        /// lists A to E.
        /// </summary>
        internal static Field m_bend_dim_a { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_dim_a,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Dim A");

        internal static Field m_bend_dim_b { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_dim_b,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Dim B");

        internal static Field m_bend_dim_c { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_dim_c,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Dim C");

        internal static Field m_bend_dim_d { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_dim_d,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Dim D");

        internal static Field m_bend_dim_e { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_dim_e,
            isCalculated: false,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Dim E");

        /// <summary>
        /// Unlike the mark and dim fields, this one is calculated, and its heading drops the number
        /// to read "Angle".
        /// </summary>
        internal static Field m_bend_angle_1 { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_angle_1,
            isCalculated: true,
            alignment: ScheduleHorizontalAlignment.Center,
            heading: "Angle");

        /// <summary>
        /// Every template sorts on this field as the innermost level, with no header and no blank
        /// line.
        /// </summary>
        internal static Field m_bend_type_id { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_type_id,
            isCalculated: true,
            alignment: ScheduleHorizontalAlignment.Center);

        /// <summary>
        /// Every template uses this field as the outermost sort/group level and shows a group
        /// header for it.
        /// </summary>
        internal static Field m_bend_bender_type { get; } = Field.Build(
            PropDefs.BIMPro.m_bend_bender_type,
            isCalculated: true,
            alignment: ScheduleHorizontalAlignment.Left);

        internal static Field Level { get; } = Field.Build(
           "Level",
           isCalculated: true,
           alignment: ScheduleHorizontalAlignment.Left);
    }
}
