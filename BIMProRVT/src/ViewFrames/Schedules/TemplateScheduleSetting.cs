/*
 * Settings for one template-based schedule: template name, schedule title, sheet position
 * defaulting to TopRight, and two flags that default to false.
 */
using Autodesk.Revit.DB;
using ViewFrames.Sheets;

namespace ViewFrames.Schedules
{
    public class TemplateScheduleSetting
    {
        public TemplateScheduleSetting()
        {
        }

        /// <summary>
        /// Seeds the title with the template name until it is changed.
        /// </summary>
        public TemplateScheduleSetting(string templateName)
        {
            TemplateName = templateName;
            ScheduleTitle = templateName;
        }

        public string TemplateName { get; set; }

        public string ScheduleTitle { get; set; }

        public SheetPositionType Postition { get; set; } = SheetPositionType.TopRight;
        public bool PlaceOnSheet { get; set; }
        public bool AssignToSchedule { get; set; }

    }
}
