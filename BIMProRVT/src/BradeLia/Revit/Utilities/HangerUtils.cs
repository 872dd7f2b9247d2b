/*
 * Collects fabrication hanger buttons and measures fabrication hanger parts from their Revit
 * geometry and dimensions. The public button lookup gathers the services in use and hands them to
 * a private overload, which filters each service's buttons to hangers. The other helpers read the
 * geometry objects returned by ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetGeometryObjects and pull
 * out different values. These are the top attachment elevation, the vertical rod lines, and the
 * rod size. The rod size comes from the hanger ancillary first and falls back to a mesh
 * measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;

namespace BradeLia.Revit.Utilities
{
    internal static class HangerUtils
    {
        /// <summary>
        /// Returns an empty list when the document's fabrication configuration is not valid. With
        /// no elements it searches every loaded service. Otherwise it takes the current service of
        /// each FabricationPart, ignores other element types, and keeps one service per Name.
        /// </summary>
        internal static List<FabricationServiceButton> GetFabricationHangerButtons(this Document doc,
            List<Element> elements = null)
        {
            var buttons = new List<FabricationServiceButton>();
            var config = FabricationConfiguration.GetFabricationConfiguration(doc);
            if (!config.HasValidConfiguration()) return buttons;
            var allServices = elements is null || elements.Count == 0
                ? config.GetAllLoadedServices()
                : elements.OfType<FabricationPart>().Select(x => x.GetCurrentService()).GroupBy(x => x.Name)
                    .Select(x => x.First())
                    .ToList();
            // allServices is an IList of services, so this resolves to the private overload rather
            // than recursing.
            return GetFabricationHangerButtons(doc, allServices);
        }

        private static List<FabricationServiceButton> GetFabricationHangerButtons(this Document doc,
            IList<FabricationService> services)
        {
            // An empty service list returns an empty result without loading the configuration
            // data.
            if (services.Count == 0) return new List<FabricationServiceButton>();
            var config = FabricationConfigurationData.Instance(doc);
            // Buttons with the same Name across services are collapsed to the first one found.
            return services.SelectMany(x => config.GetFabricationServiceButtons(x)
                    .Where(y => y.IsAHanger))
                .GroupBy(x => x.Name)
                .Select(x => x.First().Button)
                .ToList();
        }

        /// <summary>
        /// Returns the Z of a horizontal level of mesh triangles, chosen from the highest level
        /// down. It throws if the geometry has no flat triangles.
        /// </summary>
        internal static double GetTopOfHangerAttachmentElevation(this FabricationPart hanger)
        {
            var geo = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetGeometryObjects(hanger);

            var levels = new List<Tuple<double, List<XYZ>>>();
            foreach (var mesh in geo.OfType<Mesh>().ToList())
            {
                for (var i = 0; i < mesh.NumTriangles; i++)
                {
                    var meshTriangle = mesh.get_Triangle(i);
                    var p0 = meshTriangle.get_Vertex(0);
                    var p1 = meshTriangle.get_Vertex(1);
                    var p2 = meshTriangle.get_Vertex(2);
                    // Only triangles whose three vertices share a Z within 1e-9 are used. Each
                    // such triangle adds its first vertex to the level bucket, so a bucket's count
                    // is its number of flat triangles.
                    if (Math.Abs(p0.Z - p1.Z) <= 0.000000001 && Math.Abs(p0.Z - p2.Z) <= 0.000000001)
                    {
                        var existing = levels.FirstOrDefault(p => Math.Abs(p.Item1 - p0.Z) <= 0.000000001);
                        if (existing != null)
                            existing.Item2.Add(p0);
                        else
                            levels.Add(new Tuple<double, List<XYZ>>(p0.Z, new List<XYZ> { p0 }));
                    }
                }
            }

            // Tuples compare by Item1 first, so this puts the highest Z first.
            levels = levels.OrderByDescending(p => p)
                .ToList();

            // Takes the highest level with at most 24 flat triangles, or the highest level if none
            // qualifies. For example, levels of 30 and 12 triangles, top first, yield the second
            // level's Z.
            var level = levels.FirstOrDefault(p => p.Item2.Count <= 24)?.Item1;
            level ??= levels.First().Item1;

            return (double)level;
        }

        internal static List<LineSegment> GetRodLines(this FabricationPart hanger, FabricationRodInfo rodInfo)
        {
            return GetRodGeometryLines(hanger, rodInfo);
        }

        /// <summary>
        /// Returns null for a null hanger. When rodInfo is null it is read from the hanger.
        /// </summary>
        private static List<LineSegment> GetRodGeometryLines(FabricationPart fabricationHanger,
            FabricationRodInfo rodInfo)
        {
            if (fabricationHanger is null) return null;

            rodInfo = rodInfo ?? fabricationHanger.GetRodInfo();
            var rod1EndPoint = rodInfo.GetRodEndPosition(0);

            // Keeps lines that pass IsParallelTo BasisZ within one degree. Lines are grouped by
            // their distance to the first rod's end and by their length, then ordered nearest that
            // end first. One segment is emitted per group.
            return ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetGeometryObjects(fabricationHanger)
                .OfType<Line>()
                .Where(x => x.Direction.IsParallelTo(XYZ.BasisZ, 1d.ToRadians()))
                .GroupBy(x => new ValueTuple<double, double>(x.Distance(rod1EndPoint), x.Length))
                .OrderBy(x => x.Key.Item1)
                .ToList()
                .Select(x => x.FirstOrDefault(line => line.Length.IsAlmostEqualTo(x.Key.Item2)))
                .Select(x => x.ToLineSegment())
                .ToList();
        }


        private static List<double> GetRodLengthsByDimensions(FabricationPart fabricationHanger,
            FabricationRodInfo rodInfo)
        {
            // Dimension names are matched in lower case, so their case in the part does not
            // matter.
            rodInfo = rodInfo ?? fabricationHanger.GetRodInfo();

            if (rodInfo is null) return new List<double>();

            var rodCount = rodInfo.RodCount;

            if (rodCount == 0) return new List<double>();

            var dims = fabricationHanger.GetDimensions();
            var diameter = dims.FirstOrDefault(p => p.Name.ToLower() == "diameter");
            var exta = dims.FirstOrDefault(p => p.Name.ToLower() == "rod extn above");
            // For a single rod with diameter and extension: π × diameter + extension. For example,
            // 0.5 and 0.25 give about 1.821.
            if (rodCount == 1 && diameter is not null && exta is not null)
            {
                var dim = Math.PI * fabricationHanger.GetDimensionValue(diameter) +
                          fabricationHanger.GetDimensionValue(exta);
                return new List<double> { dim };
            }

            var bE = dims.FirstOrDefault(p => p.Name.ToLower() == "bearer extn");
            var bottom = dims.FirstOrDefault(p => p.Name.ToLower() == "bottom extension");
            var depth = dims.FirstOrDefault(p => p.Name.ToLower() == "depth");
            var supDepth = dims.FirstOrDefault(p => p.Name.ToLower() == "supported depth");
            var supWidth = dims.FirstOrDefault(p => p.Name.ToLower() == "supported width");
            var width = dims.FirstOrDefault(p => p.Name.ToLower() == "width");
            if (rodCount == 1 && bE is not null && depth is not null && supDepth is not null && supWidth is not null &&
                width is not null)
            {
                var dim = fabricationHanger.GetDimensionValue(bE) +
                          fabricationHanger.GetDimensionValue(depth) * 2d +
                          fabricationHanger.GetDimensionValue(supDepth) * 2d +
                          fabricationHanger.GetDimensionValue(supWidth) +
                          fabricationHanger.GetDimensionValue(width);
                return new List<double> { dim };
            }

            // Two rods share one computed length, so the same value is returned twice.
            if (rodCount == 2 && bE is not null && bottom is not null && depth is not null && supDepth is not null &&
                supWidth is not null)
            {
                var dim = fabricationHanger.GetDimensionValue(bE) +
                          fabricationHanger.GetDimensionValue(bottom) +
                          fabricationHanger.GetDimensionValue(depth) +
                          fabricationHanger.GetDimensionValue(supDepth) +
                          fabricationHanger.GetDimensionValue(supWidth);
                return new List<double> { dim, dim };
            }

            // With two rods but some dimensions missing, the length is the sum of whichever of the
            // five are present.
            if (rodCount == 2)
            {
                var dim = new List<FabricationDimensionDefinition> { bE, bottom, depth, supDepth, supWidth }
                    .Where(x => x is not null)
                    .Sum(x => fabricationHanger.GetDimensionValue(x));
                return new List<double> { dim, dim };
            }

            return new List<double>();
        }


        /// <summary>
        /// The ancillary value is tried first. The geometry measurement is used when that value is
        /// null or not above "0'". A non-null result gets its minimum set to 0.03125 / 12 and is
        /// converted to the requested display units.
        /// </summary>
        internal static Length GetRodSizeValue(this FabricationPart hanger,
            LengthUnits returnDisplayUnits = LengthUnits.FractionalFootInches)
        {
            var length = getRodSizeValueByAncillary(hanger);
            if (length is null || length <= "0'") length = getRodSizeValueByGeometry(hanger);
            if (length != null)
            {
                length.MinValue = 0.03125 / 12;
                length.Units = returnDisplayUnits;
            }

            return length;
        }

        /// <summary>
        /// Returns a default Length for non-hangers. A hanger with no Hanger-type ancillary gets 0
        /// in decimal feet. Exceptions are logged and the last assigned length is returned.
        /// </summary>
        private static Length getRodSizeValueByAncillary(FabricationPart hanger)
        {
            var length = new Length();
            try
            {
                if (!hanger.IsHanger()) return length;
                length = new Length(hanger.GetPartAncillaryUsage()
                    .FirstOrDefault(x => x.Type == FabricationAncillaryType.Hanger)?.AncillaryWidthOrDiameter ?? 0d,
                    LengthUnits.DecimalFeet);
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }

            return length;
        }

        private static Length getRodSizeValueByGeometry(FabricationPart hanger)
        {
            var length = new Length(0, LengthUnits.DecimalFeet);
            try
            {
                var diameterFeet = 0d;
                var geo = ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetGeometryObjects(hanger);
                // The rod is taken as the first line whose direction Z is within 1e-9 of ±1.
                // Without one, a default Length is returned.
                var line =
                    geo.OfType<Line>().FirstOrDefault(p => Math.Abs(Math.Abs(p.Direction.Z) - 1.0) <= 0.000000001);
                if (line is null) return new Length();
                var pointsAll = new List<XYZ>();
                var allMeshes = geo.OfType<Mesh>().ToList();
                foreach (var mesh in allMeshes) pointsAll.AddRange(mesh.Vertices);
                var ends0 = new List<XYZ>();
                var ends1 = new List<XYZ>();
                var p1 = line.GetEndPoint(0);
                var p2 = line.GetEndPoint(1);
                var tolerance = 0.0078125 / 12;
                foreach (var p in pointsAll)
                {
                    // Mesh vertices within 0.0078125 / 12 in Z of either rod end are gathered
                    // separately for the two ends.
                    if (Math.Abs(p1.Z - p.Z) <= tolerance) ends0.Add(p);
                    if (Math.Abs(p2.Z - p.Z) <= tolerance) ends1.Add(p);
                }

                // Each end needs a vertex that differs from the line's endpoint. Otherwise the
                // zero-length value is returned.
                var pe0 = ends0.FirstOrDefault(p => !p.IsAlmostEqualTo(p1));
                var pe1 = ends1.FirstOrDefault(p => !p.IsAlmostEqualTo(p2));
                if (pe0 is null || pe1 is null) return length;
                var dist1 = 0d;
                foreach (var p in ends0)
                {
                    var dis = pe0.DistanceTo(p);
                    // At each end, the largest distance from that vertex to the other end vertices
                    // is kept. Distances of 2 / 12 or more are skipped.
                    if (dis >= 2d / 12) continue;
                    if (dis > dist1) dist1 = dis;
                }

                var dist2 = 0d;
                foreach (var p in ends1)
                {
                    var dis = pe1.DistanceTo(p);
                    if (dis >= 2d / 12) continue;
                    if (dis > dist2) dist2 = dis;
                }

                // The smaller of the two ends' spans is doubled. For example, spans of 0.03 and
                // 0.035 give 0.06 feet.
                if (dist1 < dist2)
                    diameterFeet = dist1;
                else
                    diameterFeet = dist2;

                diameterFeet *= 2;

                // The value is assigned through a (value, units) tuple in decimal feet.
                length = (diameterFeet, LengthUnits.DecimalFeet);
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }

            return length;
        }
    }
}
