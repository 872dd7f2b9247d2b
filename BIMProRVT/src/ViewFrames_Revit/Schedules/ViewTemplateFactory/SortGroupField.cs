/*
 * Describes one sort or grouping level for a schedule view template. It is set only through the
 * static builders, and the view template factory later copies it onto a Revit sort/group field.
 */
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    internal class SortGroupField
    {
        internal Field Field { get; private set; }
        internal ScheduleSortOrder SortOrder { get; private set; }
        internal bool ShowBlankLine { get; private set; }
        /// <summary>
        /// The factory copies ShowFooterCount and ShowFooterTitle only when this is true.
        /// </summary>
        internal bool ShowFooter { get; private set; }
        internal bool ShowFooterCount { get; private set; }
        internal bool ShowFooterTitle { get; private set; }
        internal bool ShowHeader { get; private set; }

        /// <summary>
        /// Turns off the footer, footer count and footer title together, keeping only the sort
        /// order, blank line and header settings.
        /// </summary>
        internal static SortGroupField BuildWithoutFooter(
            Field field, ScheduleSortOrder sortOrder,
            bool showBlankLine, bool showHeader)
        {
            return Build(field, sortOrder, showBlankLine, false, false, false, showHeader);
        }

        internal static SortGroupField Build(
            Field field, ScheduleSortOrder sortOrder,
            bool showBlankLine, bool showFooter,
            bool showFooterCount, bool showFooterTitle, bool showHeader)
        {
            return new SortGroupField
            {
                Field = field,
                SortOrder = sortOrder,
                ShowBlankLine = showBlankLine,
                ShowFooter = showFooter,
                ShowFooterCount = showFooterCount,
                ShowFooterTitle = showFooterTitle,
                ShowHeader = showHeader
            };
        }
    }
}
