using System.Collections.Generic;

namespace ViewFrames.Schedules
{
    /// <summary>
    /// What the Other schedules tab offers from the model: the schedule view template names and
    /// the schedule types, keyed by category.
    /// </summary>
    public interface IOtherTabModelData
    {
        List<string> ViewTemplates { get; }
        Dictionary<int, string> ScheduleTypes { get; }
    }
}
