/*
 * Pipe clamp catalogue, each member with an explicit value from None at 0 to 10 and a label in its
 * Description. IPipeClampBuilder declares which of these values it can build.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum PipeClampTypes
    {
        [Description("None")]
        None = 0,
        [Description("I.P. Pipe Clamps")]
        IPPipeClamp = 1,
        [Description("Universal Pipe Clamps For EMT, IMC & GRC")]
        UniversalClamp = 2,
        [Description("EMT Conduit Clamp")]
        EMTConduitClamp = 3,
        [Description("Copper Tubing Clamp")]
        CopperTubingClamp = 4,
        [Description("O.D. Tubing Clamp")]
        ODTubingClamp = 5,
        [Description("Clamps With Cushion")]
        ClampWithCushion = 6,
        [Description("1-Piece EMT/GRC Strap")]
        OnePieceStrap = 7,
        [Description("U-Bolt")]
        UBolt = 8,
        /// <summary>
        /// The two light-duty straps differ only in their fastening, according to their labels: one
        /// uses a bolt and strut nut, the other a bolt and washers.
        /// </summary>
        [Description("Light Duty Two-Hole Pipe Strap with Bolt & Strut Nut")]
        LightDutyStrapWithNut = 9,
        [Description("Light Duty Two-Hole Pipe Strap with Bolt & Washers")]
        LightDutyStrapWithoutNut = 10
    }
}
