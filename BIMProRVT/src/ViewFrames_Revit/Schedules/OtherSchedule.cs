/*
 * Carries the settings an IViewTemplate exposes: a schedule name, lists of fields, filters and
 * sort/group fields, and flags for title, headers and itemization. The private constructor fills
 * in only the name, taken from the definition's ViewTemplateName.
 */
using System.Collections.Generic;
using ViewFrames_Revit.Schedules.ViewTemplateFactory;

namespace ViewFrames_Revit.Schedules
{
    class OtherSchedule : IViewTemplate
    {
        #region "Properties"

        public string ViewScheduleName { get; set; }
        public List<Field> Fields { get; set; }
        public List<Filter> Filters { get; set; }
        public List<SortGroupField> SortGroupFields { get; set; }
        public bool ShowViewTitleName { get; set; }
        public bool ShowHeaders { get; set; }
        public bool IsItemized { get; set; }
        #endregion


        private OtherSchedule(Autodesk.Revit.DB.ViewSchedule viewScheule, ViewFrames.Schedules.OtherScheduleDefinition scheduleDefinition)
        {
            this.ViewScheduleName = scheduleDefinition.ViewTemplateName;
        }
    }
}
