/*
 * A placed Revit hanger element and its XYZ position.
 */
using Autodesk.Revit.DB;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal interface IPlacedHanger
    {
        Autodesk.Revit.DB.Element Hanger { get; }
        XYZ HangerPosition { get; }
    }
}
