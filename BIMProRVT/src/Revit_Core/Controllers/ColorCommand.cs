/*
 * Identifies color-related commands, with each member's label held in its Description attribute;
 * several labels put a tool name before the coloring action.
 */
using Autodesk.Revit.UI;
using System.ComponentModel;
using System.Windows;

namespace Revit_Core.Controllers
{
    public enum ColorCommand
    {
        [Description("Color Spools")]
        ColorSpools,

        [Description("Color Services")]
        ColorServices,

        [Description("Spool Sheet - Color Spools")]
        SpoolSheetColorSpools,

        [Description("Spool Sheet - Color Services")]
        SpoolSheetColorServices,

        [Description("Spool Map")]
        SpoolMap,

        [Description("Manage Spools")]
        ManageSpools,

        /// <summary>
        /// The label names the spool coloring action even though the member name leaves it out, and
        /// AutoSpool does the same.
        /// </summary>
        [Description("Spool Creator - Color Spools")]
        SpoolCreator,

        [Description("Auto Spool - Color Spools")]
        AutoSpool,

        [Description("Convert Spools")]
        ConvertSpools

    }
}
