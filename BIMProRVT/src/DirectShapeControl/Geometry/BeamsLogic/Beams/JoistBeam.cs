/*
 * Recognizes structural framing instances of a fixed set of double pitch bar joist families and
 * pulls clamp geometry from their solids. GetBeamGeometry requires a FamilyInstance on a straight
 * location line. It calls GetGeometry and hands the upper lines, bottom lines, first vertical
 * length and two bottom widths to the base class GetClampCalculationInfoCore. GetGeometry sorts
 * symbol solids into two groups by face and edge counts and moves them with GetBeamTransform
 * before deriving lines. GetBeamType reuses the same extraction, so it reports a type only when
 * that geometry can be built.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Revit.Extensions;

#endregion

namespace DirectShapeControl.Geometry.BeamsLogic.Beams;

[Export(typeof(IBeam))]
internal class JoistBeam : BeamKSeriesType, IBeam
{
    /// <summary>
    /// Only instances whose family name exactly matches one of these entries pass the filter in
    /// GetGeometry.
    /// </summary>
    private readonly List<string> familyNames = new()
    {
        "SLH-Series Double Pitch Bar Joist-9 Panel",
        "SLH-Series Double Pitch Bar Joist-5 Panel",
        "SLH-Series Double Pitch Bar Joist-7 Panel",
        "SLH-Series Double Pitch Bar Joist-11 Panel"
    };

    public bool LocationCurveRequired { get; } = true;
    public bool SweptProfileRequired { get; } = false;
    public BeamTypes BeamType { get; } = BeamTypes.KSeriesType;

    public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
    {
        // Each rejection returns an empty ClampCalculationResult instead of null.
        if (inputData.BeamElement is not FamilyInstance fi)
        {
            return new ClampCalculationResult();
        }

        // Arcs and other location curves are rejected because the core calculation needs a Line.
        if (fi.Location is not LocationCurve locationCurve || locationCurve.Curve is not Line locationLine)
        {
            return new ClampCalculationResult();
        }

        var geometryOpt = GetGeometry(inputData.HostDoc, fi);

        if (!geometryOpt.HasValue)
        {
            return new ClampCalculationResult();
        }

        (var upperLines, var bottomLines, var length1, var bottomWidth1, var bottomWidth2) = geometryOpt.Value;

        return GetClampCalculationInfoCore(upperLines, bottomLines, length1, bottomWidth1, bottomWidth2, locationLine, inputData);
    }

    public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
    {
        // Classification runs the full geometry extraction, so it costs as much as
        // GetBeamGeometry.
        var res = GetGeometry(doc, element);

        return res.HasValue ? BeamType : BeamTypes.None;
    }

    public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
    {
        return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
    }

    private (List<Line> UpperCurves, List<Line> BottomCurves, double Length1, double BottomWidth1, double BottomWidth2)?
        GetGeometry(Document hostDoc, Element element)
    {
        if (element.Category.Id.GetValue_Integer() != (int)BuiltInCategory.OST_StructuralFraming ||
            element is not FamilyInstance ||
            !familyNames.Contains((element as FamilyInstance).Symbol.FamilyName))
        {
            return default;
        }

        var fi = element as FamilyInstance;

        var solidsX = new List<Solid>();
        var solidsY = new List<Solid>();

        var transform = GetBeamTransform(hostDoc, fi);

        double length1 = 0;

        // Fine detail is requested so the symbol solids carry the full edge and face sets that the
        // counts below test.
        var options = new Options() { ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine };

        var geo = element.get_Geometry(options);

        if (geo == null)
        {
            return default;
        }

        // Solids are only read when the top level geometry is a single GeometryInstance; otherwise
        // both lists stay empty and the checks further down return default.
        if (geo.Count() == 1)
        {
            if (geo.FirstOrDefault() is GeometryInstance gi)
            {
                foreach (var g in gi.SymbolGeometry)
                {
                    if (g is Solid solid)
                    {
                        // Solids with 14 faces and 36 edges are kept only when they split into
                        // exactly two volumes. The 8/18 solids are kept whatever the split count.
                        // The 11/27 solids go to solidsY, and any other solid is ignored.
                        if (solid.Faces.Size == 14 && solid.Edges.Size == 36)
                        {
                            var res = SolidUtils.SplitVolumes(solid);

                            if (res.Count == 2)
                            {
                                solidsX.AddRange(res.ToList());
                            }
                        }
                        else if (solid.Faces.Size == 8 && solid.Edges.Size == 18)
                        {
                            var res = SolidUtils.SplitVolumes(solid);
                            solidsX.AddRange(res.ToList());
                        }
                        else if (solid.Faces.Size == 11 && solid.Edges.Size == 27)
                        {
                            var res = SolidUtils.SplitVolumes(solid);
                            solidsY.AddRange(res.ToList());
                        }
                    }
                }
            }
        }

        // Each X solid is transformed before its vertical curves are taken, and results with fewer
        // than two curves are dropped.
        var verticalCurves = solidsX.Select(solid =>
            FindTwoShortestLongestVerticalCurves(SolidUtils.CreateTransformed(solid, transform), true)).
                Where(curves => curves is { Count: >= 2 }).ToList();

        // Bottom dimensions are measured on the untransformed solids.
        var bottomWidthsOpt = GetBottomDimensions(solidsX);

        if (!bottomWidthsOpt.HasValue)
        {
            return default;
        }

        // length1 is the length of the first curve in the first list. If verticalCurves is empty,
        // no geometry is returned.
        if (verticalCurves.Count == 0)
        {
            return default;
        }

        // The outer list is non-empty here and each inner list has at least two curves, so neither
        // FirstOrDefault yields null.
        length1 = verticalCurves.FirstOrDefault().FirstOrDefault().Length;
        var horizontalLinesX = GetHorizontalLines(verticalCurves);

        var (bottomWidth1, bottomWidth2) = bottomWidthsOpt.Value;

        var upperLineLists = new List<Line>();

        // solidsY must hold at least one solid here, otherwise no geometry is returned. With a
        // single solid, its top curves are added once.
        if (solidsY.Count == 0)
        {
            return default;
        }

        // Only the first and last Y solids contribute; any solids between them are ignored.
        upperLineLists.AddRange(GetTopCurves(SolidUtils.CreateTransformed(solidsY.First(), transform)));
        if (solidsY.Count > 1)
        {
            upperLineLists.AddRange(GetTopCurves(SolidUtils.CreateTransformed(solidsY.Last(), transform)));
        }

        return (upperLineLists, horizontalLinesX, length1, bottomWidth1, bottomWidth2);
    }

    private List<Line> GetTopCurves(Solid solid)
    {
        if (solid == null)
        {
            return [];
        }

        var edgesCurves = solid.Edges.Cast<Edge>().Select(e => (EdgeRef: e, Curve: e.AsCurve())).ToList();

        // For example, with vertical edges of 0.5, 0.5 and 3.0 feet, the two 0.5 edges become the
        // candidates.
        var candidates = edgesCurves.Where(p => GeometryUtils.IsVertical(p.Curve, 1e-06, 0.99)).OrderBy(p => p.Curve.Length)
            .Take(2).ToList();

        if (candidates.Count < 2)
        {
            return new List<Line>();
        }

        // Despite its name, this list holds every edge except the two candidates, whether vertical
        // or not.
        var verticalCurves = edgesCurves.Except(candidates).Select(p => p.Curve).ToList();

        // The higher endpoint of each short vertical edge is the anchor for finding a top edge.
        var pC = GetMaxZEnd(candidates.First().Curve);
        var pD = GetMaxZEnd(candidates.Last().Curve);

        var result = new List<Line>();

        var beC = PickLongestAtPoint(verticalCurves, pC);

        if (beC is not null)
        {
            // A picked curve that is not a Line is added as null by this cast.
            result.Add(beC as Line);
        }

        var beD = PickLongestAtPoint(verticalCurves, pD);

        if (beD is not null)
        {
            result.Add(beD as Line);
        }

        return result;
    }

    /// <summary>
    /// Returns the longest curve with an endpoint at the point, or null if none touches it. On
    /// equal lengths the first one found is kept, so edges of 2 and 5 touching it give the 5.
    /// </summary>
    private static Curve PickLongestAtPoint(IEnumerable<Curve> candidates, XYZ point)
    {
        Curve longest = null;

        foreach (var candidate in candidates)
        {
            if (TouchesPoint(candidate, point))
            {
                if (longest is null || candidate.Length > longest.Length)
                {
                    longest = candidate;
                }
            }
        }

        return longest;
    }

    private static bool TouchesPoint(Curve c, XYZ p)
    {
        var start = c.GetEndPoint(0);
        var end = c.GetEndPoint(1);

        // IsAlmostEqualTo compares within Revit's default tolerance, so endpoints that differ only
        // slightly still count as touching.
        return start.IsAlmostEqualTo(p) || end.IsAlmostEqualTo(p);
    }
}
