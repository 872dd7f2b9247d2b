/*
 * Stores the view template items and user schedule definitions; both lists start empty rather than
 * null.
 */
using System.Collections.Generic;

namespace ViewFrames.Schedules
{
    public class OtherTabSettings
    {
        public OtherTabSettings()
        {
        }

        public List<ViewTemplateItemSettings> ViewTemplateItemSettings { get; set; } = new List<ViewTemplateItemSettings>();

        public List<OtherScheduleDefinition> OtherScheduleDefinitions { get; set; } = new List<OtherScheduleDefinition>();
        
    }
}
