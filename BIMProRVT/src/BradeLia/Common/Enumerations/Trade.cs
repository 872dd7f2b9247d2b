/*
 * Trade an item belongs to, with explicit values from 0 to 5 and readable labels; an unset field
 * reads as None.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum Trade
    {
        [Description("None")]
        None = 0,
        [Description("Architecture")]
        Architecture = 1,
        [Description("Duct")]
        Duct = 2,
        [Description("Electrical")]
        Electrical = 3,
        [Description("Pipe")]
        Pipe = 4,
        [Description("Structure")]
        Structure = 5
    }
}
