/*
 * Describes one user-added schedule: its name, view template, assignment flag, sheet position
 * defaulting to TopRight, and an integer schedule type.
 */
using ViewFrames.Sheets;

namespace ViewFrames.Schedules
{
    public class OtherScheduleDefinition
    {
        public string Name { get; set; }
        public string ViewTemplateName { get; set; }
        public bool IsAssigned { get; set; }
        public SheetPositionType Position { get; set; } = SheetPositionType.TopRight;
        public int ScheduleType { get; set; } = -2008208;

    }
}
