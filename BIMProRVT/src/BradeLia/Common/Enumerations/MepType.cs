/*
 * MEP kind of an element, with explicit values from 0 to 6 and readable labels; Pipe stays 6
 * although it is listed after MissingItem, and None at 0 is the default.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum MepType
    {
        [Description("None")]
        None = 0,
        [Description("Duct")]
        Duct = 1,
        [Description("Cable Tray")]
        CableTray = 2,
        [Description("Conduit")]
        Conduit = 3,
        [Description("Hanger")]
        Hanger = 4,
        [Description("Missing Item")]
        MissingItem = 5,
        [Description("Pipe")]
        Pipe = 6
    }
}
