/*
 * Holds an immutable description of one schedule filter (the field, the filter type and the
 * comparison value), which the view template factory turns into a real schedule filter.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    internal class Filter
    {
        internal Field Field { get; private set; }
        internal ScheduleFilterType FilterType { get; private set; }
        internal object Value { get; private set; }

        internal static Filter Build(Field field, ScheduleFilterType filterType, object value)
        {
            return new Filter
            {
                Field = field,
                FilterType = filterType,
                Value = value
            };
        }
    }
}
