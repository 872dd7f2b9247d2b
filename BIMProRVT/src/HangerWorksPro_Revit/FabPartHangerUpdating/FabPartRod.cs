/*
 * Builds one FabPartRod per rod of a fabrication hanger. Each holds the hanger, a zero-based rod
 * index, the rod's center line, its length and the hanger's rod size. GetSupports returns null for
 * elements outside the fabrication hangers category. A rod with no matching line is left out of
 * the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using Autodesk.Revit.DB;

namespace HangerWorksPro_Revit.FabPartHangerUpdating;

internal class FabPartRod
{
    public FabricationPart Hanger { get; }
    public Length Length { get; }
    public Length RodDiameter { get; }
    internal int Index { get; }
    public LineSegment CenterLine { get; }

    /// <summary>
    /// The vertex that comes last after sorting the center line's points along the Z axis;
    /// Vector3.Zero when there is no line.
    /// </summary>
    public Vector3 AnchorInsertPoint => CenterLine?.Verticies.SortPointsOnLine(Vector3.UnitZ).LastOrDefault() ?? Vector3.Zero;

    internal FabPartRod(FabricationPart hanger, int index, Length length, Length rodDiameter, LineSegment centerLine)
    {
        Hanger = hanger;
        Length = length;
        RodDiameter = rodDiameter;
        CenterLine = centerLine;
        Index = index;
    }
}

internal static class FabPartRod_Extensions
{
    internal static List<FabPartRod> GetSupports(this FabricationPart hanger, FabricationRodInfo rodInfo = null)
    {
        if (hanger.CategoryEquals(BuiltInCategory.OST_FabricationHangers) == false)
            return null;

        // Rod info is fetched from the hanger only when the caller does not pass it in.
        rodInfo = rodInfo ?? hanger.GetRodInfo();

        var rodLines = hanger.GetRodLines(rodInfo);

        var size = hanger.GetRodSizeValue(LengthUnits.FractionalFootInches);

        // Every rod gets the same size value, and indices run from 0 to RodCount - 1.
        return Enumerable.Range(0, rodInfo.RodCount).Select(i => TryCreateFabPartRod(hanger, i, rodLines, size)).OfType<FabPartRod>().ToList();
    }

    private static FabPartRod TryCreateFabPartRod(this FabricationPart hanger, int i, List<LineSegment> rodLines, Length size)
    {
        if (!(rodLines?.Count > i) || hanger == null)
        {
            return null;
        }

        // The straight distance between the line's end points, read as decimal feet; ends 4 apart
        // give 4'-0".
        var distance = new Length(rodLines[i].End.DistanceTo(rodLines[i].Start), LengthUnits.DecimalFeet);

        return new FabPartRod(hanger, i, distance, size, rodLines[i]);
    }
}
