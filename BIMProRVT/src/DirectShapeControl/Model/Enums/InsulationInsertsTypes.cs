/*
 * Insulation insert choices with explicit values: VARIES at -3, None at 0, then three insert
 * materials numbered 1 to 3.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum InsulationInsertsTypes
    {
        [Description("<varies>")]
        VARIES = -3,
        [Description("<None>")]
        None = 0,
        [Description("Foam Insert")]
        FoamInsert = 1,
        [Description("Calsil Insert")]
        CalsilInsert = 2,
        [Description("Phenolic Insert")]
        PhenolicInsert = 3
    }
}
