using System.Collections.Generic;

namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    /// <summary>
    /// A schedule view template described in code: its name, the fields in column order, the row
    /// filters, the sorting and grouping, and how the schedule shows.
    /// </summary>
    internal interface IViewTemplate
    {
        string ViewScheduleName { get; }
        List<Field> Fields { get; }
        List<Filter> Filters { get; }
        List<SortGroupField> SortGroupFields { get; }
        bool ShowViewTitleName { get; }
        bool ShowHeaders { get; }
        bool IsItemized { get; }
    }
}
