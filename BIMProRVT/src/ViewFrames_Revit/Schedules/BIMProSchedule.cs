/*
 * Holds the state each schedule builder shares: the Revit schedule view, its instance placed on a
 * sheet, and that instance's sheet-layout definition.
 */
using Autodesk.Revit.DB;
using ViewFrames_Revit.Sheets;

namespace ViewFrames_Revit.Schedules
{
    abstract class BIMProSchedule
    {
        #region "Properties"

        public Autodesk.Revit.DB.ViewSchedule Schedule { get; set; }

        public Autodesk.Revit.DB.ScheduleSheetInstance ScheduleInstance { get; set; }

        internal SheetElementDefinition ScheduleDefinition { get; set; }

        #endregion
    }
}
