/*
 * How values are combined: concatenated, multiplied or summed, with None at 0 shown as <None>.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum Operator
    {
        [Description("<None>")]
        None = 0,
        [Description("Concatenate")]
        Concatenate = 1,
        [Description("Multiply")]
        Multiply = 2,
        [Description("Sum")]
        Sum = 3
    }
}
