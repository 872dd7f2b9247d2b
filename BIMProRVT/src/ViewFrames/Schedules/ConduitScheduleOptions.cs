/*
 * Holds the schedule settings for six conduit bend kinds and adds two helpers that read all six at
 * once. Each setting starts with its template name also used as its schedule title, and both
 * helpers visit the six in the same fixed order: Angled, FourPointSaddle, Kick90, Offset, Stub90,
 * ThreePointSaddle.
 */
using System.Collections.Generic;

namespace ViewFrames.Schedules
{
    public class ConduitScheduleSettings
    {


        public TemplateScheduleSetting Angled { get; set; } = new TemplateScheduleSetting("Angled Bend");

        public TemplateScheduleSetting FourPointSaddle { get; set; } = new TemplateScheduleSetting("4-Point Saddle");

        public TemplateScheduleSetting Kick90 { get; set; } = new TemplateScheduleSetting("Kick 90");

        public TemplateScheduleSetting Offset { get; set; } = new TemplateScheduleSetting("Offset");

        public TemplateScheduleSetting Stub90 { get; set; } = new TemplateScheduleSetting("Stub 90");

        public TemplateScheduleSetting ThreePointSaddle { get; set; } = new TemplateScheduleSetting("3-Point Saddle");

    }

    public static class ConduitScheduleSettings_Extension
    {

        /// <summary>
        /// Returns true as soon as one of the six settings asks to be placed on a sheet; for
        /// example, with only Stub90 set, the first four checks fail and the fifth returns true.
        /// </summary>
        public static bool PlaceOnSheet(this ConduitScheduleSettings conduitScheduleSettings)
        {
            if (conduitScheduleSettings.Angled.PlaceOnSheet) return true;
            if (conduitScheduleSettings.FourPointSaddle.PlaceOnSheet) return true;
            if (conduitScheduleSettings.Kick90.PlaceOnSheet) return true;
            if (conduitScheduleSettings.Offset.PlaceOnSheet) return true;
            if (conduitScheduleSettings.Stub90.PlaceOnSheet) return true;
            if (conduitScheduleSettings.ThreePointSaddle.PlaceOnSheet) return true;


            return false;

        }

        /// <summary>
        /// Returns all six titles in fixed order, including empty or repeated ones.
        /// </summary>
        public static List<string> ConduitScheduleNames(this ConduitScheduleSettings conduitScheduleSettings)
        {

            var names = new List<string>();
            
            names.Add(conduitScheduleSettings.Angled.ScheduleTitle);
            names.Add(conduitScheduleSettings.FourPointSaddle.ScheduleTitle);
            names.Add(conduitScheduleSettings.Kick90.ScheduleTitle);
            names.Add(conduitScheduleSettings.Offset.ScheduleTitle);
            names.Add(conduitScheduleSettings.Stub90.ScheduleTitle);
            names.Add(conduitScheduleSettings.ThreePointSaddle.ScheduleTitle);

            return names;
        }
    }
}
