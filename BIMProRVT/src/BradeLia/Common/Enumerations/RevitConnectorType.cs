/*
 * Connector type values as bit flags, where composites are OR-ed together. For example Physical =
 * 1|2|16 = 19 and AnyEnd = 1|128 = 129, so test bits with (value & flag) != 0 rather than with
 * equality.
 */
namespace BradeLia.Common.Enumerations
{
    // CAUTION: Synchronise with: Revit.ConnectorType
    public enum RevitConnectorType
    {
        Invalid = 0x00000000,
        End = 0x00000001,
        Curve = 0x00000002,
        Logical = 0x00000004,
        Reference = 0x00000008,
        Surface = 0x00000010,
        EndSurface = End | Surface,
        Physical = End | Curve | Surface,
        NonEnd = Curve | Logical | Reference | Surface,
        MasterSurface = 0x00000020,
        Family = EndSurface | MasterSurface,
        NodeReference = 0x00000040,
        BlankEnd = 0x00000080,
        AnyEnd = End | BlankEnd,
        AllModes = 0x00FFFFFF
    }
}
