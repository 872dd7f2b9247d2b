/*
 * Reduces a BOMSchedule to two strings, the schedule's name and its view template's name, with
 * "<None>" when no View element resolves.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules
{
    class BomScheduleModel
    {
        #region "Properties"
        public string ScheduleName { get; set; }
        public string ViewTemplateName { get; set; }

        #endregion "Properties"

        #region "Constructors"

        public BomScheduleModel() { }

        internal BomScheduleModel(BOMSchedule bomSchedule)
        {
            // Stays null if the schedule object or its Schedule is null.
            this.ScheduleName = bomSchedule?.Schedule?.Name;

            // The chain yields null when the schedule object, its Schedule or its Document is
            // null. An id that resolves to no element, or to an element that is not a View, also
            // gives null.
            Autodesk.Revit.DB.View viewTemplate = bomSchedule?.Schedule?.Document?.GetElement(bomSchedule?.Schedule.ViewTemplateId) as Autodesk.Revit.DB.View;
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
