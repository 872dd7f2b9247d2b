/*
 * Returns a table cell style with centered horizontal font alignment: the same instance when it is
 * already centered, otherwise a copy of the given style with only the alignment changed.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules
{
    class TableCellStyleHelper
    {
        public static TableCellStyle GetCenteredTableCellStyle (TableCellStyle currentCellStyle)
        {
            TableCellStyle returnValue;
            if (currentCellStyle.FontHorizontalAlignment ==
                HorizontalAlignmentStyle.Center)
                returnValue = currentCellStyle;
            else
            {
                returnValue = new TableCellStyle(currentCellStyle)
                    {FontHorizontalAlignment = HorizontalAlignmentStyle.Center};
            }

            return returnValue;
        }
    }
}
