/*
 * Captures a joint schedule's name and its view template's name as plain strings, using "<None>"
 * when no template resolves, the same value the joint settings use.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules
{
    internal class JointScheduleModel
    {
        public JointScheduleModel()
        {
        }
        internal JointScheduleModel(JointSchedule jointSchedule)
        {
            // A null schedule leaves ScheduleName null.
            ScheduleName = jointSchedule?.Schedule?.Name;
            var viewTemplate = jointSchedule?.Schedule?.Document?.GetElement(jointSchedule?.Schedule.ViewTemplateId) as View;
            if (viewTemplate == null)
            {
                ViewTemplateName = "<None>";
                return;
            }
            ViewTemplateName = viewTemplate.Name;
        }

        public string ScheduleName { get; set; }
        public string ViewTemplateName { get; set; }

    }
}
