/*
 * Kinds of object, with explicit values from 0 to 5; None's label is <None>, written in angle
 * brackets unlike the other labels.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum ObjectType
    {
        [Description("<None>")]
        None = 0,
        [Description("Cut")]
        Cut = 1,
        [Description("Hanger")]
        Hanger = 2,
        [Description("Hanger Cut")]
        HangerCut = 3,
        [Description("Joint")]
        Joint = 4,
        [Description("Material")]
        Material = 5
    }
}
