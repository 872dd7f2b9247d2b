/*
 * Recognises joist-style framing instances and turns their chord geometry into input for clamp
 * calculations. GetBeamGeometry and GetBeamType both run GetGeometry. GetGeometry accepts an
 * instance only if its category id, family name and solid topology match, and then builds eight
 * transformed chord volumes, their vertical curves and eight horizontal lines. GetBeamGeometry
 * also needs a straight location line, and it passes the lines and three measured dimensions to
 * GetClampCalculationInfo, which splits the lines by height for the base-class core method. A
 * failed check gives null or an empty ClampCalculationResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Extensions;

namespace DirectShapeControl.Geometry.BeamsLogic.Beams
{
    /// <summary>
    /// Exported through MEF as IBeam so that it can be collected alongside the other beam
    /// recognisers.
    /// </summary>
    [Export(typeof(IBeam))]
    public class KSeriesBeam : BeamKSeriesType, IBeam
    {
        /// <summary>
        /// GetGeometry rejects an instance unless its family name exactly matches one of these
        /// entries, case included.
        /// </summary>
        private readonly List<string> familyNames = new List<string>
        {
            "K-Series Bar Joist-Angle Web",
            "K-Series Bar Joist-Rod Web",
            "SLH-Series Parallel Chord Bar Joist",
            "DLH-Series Bar Joist",
            "VG Joist Girder",
            "G Joist Girder",
            "BG Joist Girder",
            "LH-Series Bar Joist"
        };

        public bool LocationCurveRequired => true;

        public bool SweptProfileRequired => false;

        public BeamTypes BeamType => BeamTypes.KSeriesType;

        public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
        {
            // Only a family instance placed along a straight Line qualifies; arc-based or
            // point-based instances get an empty result.
            if (!(inputData.BeamElement is FamilyInstance element) || !(element.Location is LocationCurve locationCurve) || !(locationCurve.Curve is Line locationLine))
            {
                return new ClampCalculationResult();
            }
            (List<Line>, double, double, double)? geometry = GetGeometry(inputData.HostDoc, element);
            if (!geometry.HasValue)
            {
                return new ClampCalculationResult();
            }
            (List<Line>, double, double, double) geometryParts = geometry.Value;
            List<Line> beamLines = geometryParts.Item1;
            double beamWidth = geometryParts.Item2;
            double insideWidth = geometryParts.Item3;
            double bottomHeight = geometryParts.Item4;
            return GetClampCalculationInfo(beamLines, beamWidth, insideWidth, bottomHeight, locationLine, inputData);
        }

        /// <summary>
        /// The type is reported only when GetGeometry succeeds, so the category, family and
        /// topology checks in GetGeometry alone decide detection.
        /// </summary>
        public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
        {
            if (GetGeometry(doc, element) != null)
            {
                return BeamType;
            }
            return BeamTypes.None;
        }

        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
        }

        protected ClampCalculationResult GetClampCalculationInfo(List<Line> beamLines, double beamWidth, double insideWidth, double bottomHeight, Line locationLine, ClampCalculationInputData inputData)
        {
            // Lines are sorted by the Z of their midpoints, highest first, and split at Count / 2.
            // With the eight lines from GetGeometry, the four highest go into the first list
            // passed to the core method and the four lowest into the second. With an odd count the
            // second list gets the extra line, so 7 lines split into 3 and 4.
            List<Line> linesByHeight = (from l in beamLines
                orderby (l.GetEndPoint(0).Z + l.GetEndPoint(1).Z) / 2.0 descending
                select l).ToList();
            List<Line> bottomPlateLines = linesByHeight.Take(linesByHeight.Count / 2).ToList();
            List<Line> topPlateLines = linesByHeight.Skip(linesByHeight.Count / 2).ToList();
            return GetClampCalculationInfoCore(bottomPlateLines, topPlateLines, beamWidth, insideWidth, bottomHeight, locationLine, inputData);
        }

        private (List<Line>, double, double, double)? GetGeometry(Document hostDoc, Element element)
        {
            // The cheap checks (a fixed category id, the FamilyInstance type and the family-name
            // list) run before any geometry is read.
            if (element.Category.Id.GetValue_Integer() != -2001320 || !(element is FamilyInstance) || !familyNames.Contains((element as FamilyInstance).Symbol.FamilyName))
            {
                return null;
            }
            FamilyInstance familyInstance = element as FamilyInstance;
            List<Solid> chordVolumes = new List<Solid>();
            Transform beamTransform = GetBeamTransform(hostDoc, familyInstance);
            double beamWidth = 0.0;
            Options options = new Options
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine
            };
            GeometryElement geometryElement = familyInstance.get_Geometry(options);
            // Bails out unless there is exactly one object and it is a GeometryInstance.
            if (geometryElement.Count() != 1 || !(geometryElement.FirstOrDefault() is GeometryInstance))
            {
                return null;
            }
            // Symbol geometry comes in family coordinates, so each kept volume is moved into place
            // with beamTransform. A solid counts only if it has exactly 14 faces and 36 edges and
            // splits into exactly two volumes, and then both halves are kept.
            foreach (GeometryObject geometryObject in (geometryElement.FirstOrDefault() as GeometryInstance).SymbolGeometry)
            {
                if (geometryObject is Solid solid && solid.Faces.Size == 14 && solid.Edges.Size == 36)
                {
                    IList<Solid> splitVolumes = SolidUtils.SplitVolumes(solid);
                    if (splitVolumes.Count == 2)
                    {
                        chordVolumes.AddRange(from s in splitVolumes
                            select SolidUtils.CreateTransformed(s, beamTransform));
                    }
                }
            }
            // Each qualifying solid adds exactly two volumes, so a total of eight means exactly
            // four qualifying solids.
            if (chordVolumes.Count != 8)
            {
                return null;
            }
            // Volumes whose curve search returns null or fewer than two curves are dropped, so the
            // count check below fails unless all eight volumes produced curves.
            List<List<Curve>> verticalCurves = (from solid in chordVolumes
                select FindTwoShortestLongestVerticalCurves(solid, true) into curves
                where curves != null && curves.Count >= 2
                select curves).ToList();
            (double, double)? bottomDimensions = GetBottomDimensions(chordVolumes);
            if (!bottomDimensions.HasValue || verticalCurves.IsNullOrEmpty() || verticalCurves.Count != 8)
            {
                return null;
            }
            List<Line> horizontalLines = GetHorizontalLines(verticalCurves);
            if (horizontalLines.IsNullOrEmpty() || horizontalLines.Count != 8)
            {
                return null;
            }
            (double, double) dimensions = bottomDimensions.Value;
            double insideWidth = dimensions.Item1;
            double bottomHeight = dimensions.Item2;
            // The beam width is the length of the first curve of the first kept curve list.
            beamWidth = verticalCurves.FirstOrDefault().FirstOrDefault().Length;
            return (horizontalLines, beamWidth, insideWidth, bottomHeight);
        }
    }
}
