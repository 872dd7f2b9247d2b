/*
 * Reduces a CutListSchedule to its schedule name and its view template name, using "<None>" when
 * the template id does not resolve to a View element.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules
{
    class CutListScheduleModel
    {
        #region "Properties"
        public string ScheduleName { get; set; }
        public string ViewTemplateName { get; set; }

        #endregion "Properties"

        #region "Constructors"

        public CutListScheduleModel() { }

        internal CutListScheduleModel(CutListSchedule cutListSchedule)
        {
            // Stays null if the cut-list object or its Schedule is null.
            this.ScheduleName = cutListSchedule?.Schedule?.Name;

            // Null when the object, its Schedule or its Document is null, or when the id gives no
            // element or a non-View element.
            Autodesk.Revit.DB.View viewTemplate = cutListSchedule?.Schedule?.Document?.GetElement(cutListSchedule?.Schedule.ViewTemplateId) as Autodesk.Revit.DB.View;
            if (viewTemplate == null)
            {
                this.ViewTemplateName = "<None>";
                return;
            }

            this.ViewTemplateName = viewTemplate.Name;
        }

        #endregion "Constructors"
    }
}
