/*
 * Serializable connector kinds whose base members are powers of two; some, like EndSurface 17 =
 * End 1 | Surface 16, equal ORs of others.
 */
using System;

namespace IxviDex.Entities.Data
{
    [Serializable]
    public enum ConnectorType
    {
        Invalid = 0,
        End = 1,
        Curve = 2,
        Logical = 4,
        Reference = 8,
        Surface = 16,
        EndSurface = 17,
        Physical = 19,
        NonEnd = 30,
        MasterSurface = 32,
        Family = 49,
        NodeReference = 64,
        BlankEnd = 128,
        AnyEnd = 129,
        AllModes = 16777215
    }
}
