using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using DirectShapeControl.Model;
using DirectShapeControl.Utils.Enums;
using ObroLix.BRADELIA.WPF;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DirectShapeControl.Utils
{
    /// <summary>
    /// Every member is static and the tables below are process-wide, so the results of one
    /// BuildHangerSpanData call stay in force, and ComputeHangerLoad reuses them, until the next
    /// build replaces them.
    /// </summary>
    public static class PointLoadUtils
    {
        // -------------------------------------------------------------------------
        // Static data
        // -------------------------------------------------------------------------

        private static Dictionary<string, HangerSpanData> HangerSpanDictionary;
        /// <summary>
        /// Span references grouped by the hanger that registered them. A hanger that reaches the
        /// same span key more than once keeps only its first reference, and GetSpanReferences scans
        /// every list to find all hangers that share a key.
        /// </summary>
        private static Dictionary<ElementId, List<HangerSpanReference>> HangerSpanReferencesByHanger;
        /// <summary>
        /// For each MEP element recorded as hosted by a hanger, the ids of the hangers on it.
        /// GetHangersOnElement answers from here first and falls back to the aligned-properties
        /// lookup only for elements with no entry.
        /// </summary>
        private static Dictionary<ElementId, List<ElementId>> HangerIdsByMepElement;
        /// <summary>
        /// Categories the current span tables were built for. An empty set means they were built
        /// without a category filter, which CoversCategorySet treats as covering any hanger.
        /// </summary>
        private static HashSet<int> CurrentRelevantMepCategoryIds;
        /// <summary>
        /// How many span keys contain each element, counted after all traversals finish. An element
        /// in several spans has its span weight divided by this count, so a tee in two spans adds
        /// half of its weight to each.
        /// </summary>
        private static Dictionary<ElementId, int> SpanMembershipCountByElement;
        /// <summary>
        /// Every element recorded as directly hosted by some hanger. Span weights are computed with
        /// this set excluded, because a hosted element reaches its hangers through the
        /// supported-length and hosted-segment calculations instead.
        /// </summary>
        private static HashSet<ElementId> AllHostedMepElementIds;
        /// <summary>
        /// Span keys already written to the span summary, so GetSpanWeight logs each span at most
        /// once between rebuilds.
        /// </summary>
        private static HashSet<string> LoggedSpanSummaryKeys;
        /// <summary>
        /// Set once the SPAN SUMMARY heading has been written; each rebuild resets it so a fresh
        /// log gets its own heading.
        /// </summary>
        private static bool WroteSpanSummaryHeader;
        /// <summary>
        /// Sum of the logged per-hanger totals in internal mass units, used only for the final log
        /// line of a batch.
        /// </summary>
        private static double TotalLoadOnAllHangersForLog;
        /// <summary>
        /// Parameter names read as weight overrides. A positive m_weight is used as stored;
        /// SQ_Weight is used as stored on ducts, conduits and fabrication parts, is converted from
        /// pounds on family instances, and is treated as pounds per length on pipes.
        /// </summary>
        private static readonly string SQ_WEIGHT = "SQ_Weight";
        private static readonly string M_WEIGHT = "m_weight";
        /// <summary>
        /// Accumulator for the recursive GetConnectedPipesOrDucts crawl. GetConnectedCurveElements
        /// replaces it before each crawl and reads it afterwards, so one crawl must finish before
        /// another starts.
        /// </summary>
        private static List<Connector> ConnectorsForGetConnectedPipesOrDucts;
        /// <summary>
        /// Path of the text log. It is null until ComputeHangerLoadWithProgress sets it, and
        /// WriteToLog does nothing while it is null; once set it stays set, so later single-hanger
        /// runs append to the same file.
        /// </summary>
        private static string logFile;

        /// <summary>
        /// Conduit weight by material, then by nominal size in inches. Callers turn the diameter
        /// from feet into inches and round to three places before looking up, so keys must equal
        /// those rounded values, for example 0.375 for 3/8 inch. ALRMC and SSMRC hold the same
        /// figures.
        /// </summary>
        private static readonly Dictionary<ConduitMaterialName, Dictionary<double, double>> conduitMaterialSizeWeight =
            new Dictionary<ConduitMaterialName, Dictionary<double, double>>
            {
                // Weights are in lb/ft.
                // NOTE: ideally we would compute the weight based on conduit properties, but
                // this isn't possible with Revit's API so using hard-coded values for now.
                [ConduitMaterialName.ALRMC] = new Dictionary<double, double>
                {
                    // 3/8” nominal size.
                    [0.375] = 0.154,
                    // 1/2” nominal size.
                    [0.5] = 0.281,
                    // 3/4” nominal size.
                    [0.75] = 0.374,
                    // 1” nominal size.
                    [1] = 0.545,
                    // 1-1/4” nominal size.
                    [1.25] = 0.716,
                    // 1-1/2” nominal size.
                    [1.5] = 0.887,
                    // 2” nominal size.
                    [2] = 1.185,
                    // 2-1/2” nominal size.
                    [2.5] = 1.875,
                    // 3” nominal size.
                    [3] = 2.463,
                    // 3-1/2” nominal size.
                    [3.5] = 2.956,
                    // 4” nominal size.
                    [4] = 3.502,
                    // 5” nominal size.
                    [5] = 4.789,
                    // 6” nominal size.
                    [6] = 6.304
                },
                // Weights are in lb/ft
                [ConduitMaterialName.SSMRC] = new Dictionary<double, double>
                {
                    // 3/8” nominal size.
                    [0.375] = 0.154,
                    // 1/2” nominal size.
                    [0.5] = 0.281,
                    // 3/4” nominal size.
                    [0.75] = 0.374,
                    // 1” nominal size.
                    [1] = 0.545,
                    // 1-1/4” nominal size.
                    [1.25] = 0.716,
                    // 1-1/2” nominal size.
                    [1.5] = 0.887,
                    // 2” nominal size.
                    [2] = 1.185,
                    // 2-1/2” nominal size.
                    [2.5] = 1.875,
                    // 3” nominal size.
                    [3] = 2.463,
                    // 3-1/2” nominal size.
                    [3.5] = 2.956,
                    // 4” nominal size.
                    [4] = 3.502,
                    // 5” nominal size.
                    [5] = 4.789,
                    // 6” nominal size.
                    [6] = 6.304
                },
                // Weights are in lb/ft
                [ConduitMaterialName.EMT] = new Dictionary<double, double>
                {
                    // 1/2” nominal size.
                    [0.5] = 0.300,
                    // 3/4” nominal size.
                    [0.75] = 0.460,
                    // 1” nominal size.
                    [1] = 0.670,
                    // 1-1/4” nominal size
                    [1.25] = 1.010,
                    // 1-1/2” nominal size.
                    [1.5] = 1.160,
                    // 2” nominal size.
                    [2] = 1.480,
                    // 2-1/2” nominal size.
                    [2.5] = 2.160,
                    // 3” nominal size.
                    [3] = 2.630,
                    // 3-1/2” nominal size.
                    [3.5] = 3.490,
                    // 4” nominal size.
                    [4] = 3.930
                },
                // Weights are in lb/ft.
                [ConduitMaterialName.IMC] = new Dictionary<double, double>
                {
                    // 1/2” nominal size.
                    [0.5] = 0.620,
                    // 3/4” nominal size.
                    [0.75] = 0.840,
                    // 1” nominal size.
                    [1] = 1.190,
                    // 1-1/4” nominal size.
                    [1.25] = 1.580,
                    // 1-1/2” nominal size.
                    [1.5] = 1.940,
                    // 2” nominal size.
                    [2] = 2.560,
                    // 2-1/2” nominal size.
                    [2.5] = 4.410,
                    // 3” nominal size.
                    [3] = 5.430,
                    // 3-1/2” nominal size.
                    [3.5] = 6.290,
                    // 4” nominal size.
                    [4] = 7.000
                },
                // Weights are in lb/ft.
                [ConduitMaterialName.PVCR40] = new Dictionary<double, double>
                {
                    // 1/2” nominal size.
                    [0.5] = 0.166,
                    // 3/4” nominal size.
                    [0.75] = 0.220,
                    // 1” nominal size.
                    [1] = 0.327,
                    // 1-1/4” nominal size.
                    [1.25] = 0.444,
                    // 1-1/2” nominal size.
                    [1.5] = 0.530,
                    // 2” nominal size.
                    [2] = 0.749,
                    // 2-1/2” nominal size.
                    [2.5] = 1.187,
                    // 3” nominal size.
                    [3] = 1.613,
                    // 3-1/2” nominal size.
                    [3.5] = 1.952,
                    // 4” nominal size.
                    [4] = 2.312,
                    // 5” nominal size.
                    [5] = 3.133,
                    // 6” nominal size.
                    [6] = 4.068
                },
                // Weights are in lb/ft.
                [ConduitMaterialName.PVCR80] = new Dictionary<double, double>
                {
                    // 1/2” nominal size.
                    [0.5] = 0.205,
                    // 3/4” nominal size.
                    [0.75] = 0.278,
                    // 1” nominal size.
                    [1] = 0.406,
                    // 1-1/4” nominal size.
                    [1.25] = 0.577,
                    // 1-1/2” nominal size.
                    [1.5] = 0.726,
                    // 2” nominal size.
                    [2] = 0.986,
                    // 2-1/2” nominal size.
                    [2.5] = 1.504,
                    // 3” nominal size.
                    [3] = 2.013,
                    // 4” nominal size.
                    [4] = 3.022,
                    // 5” nominal size.
                    [5] = 4.330,
                    // 6” nominal size.
                    [6] = 5.954
                },
                // Weights are in lb/ft
                [ConduitMaterialName.RMC] = new Dictionary<double, double>
                {
                    // 3/8” nominal size.
                    [0.375] = 0.515,
                    // 1/2” nominal size.
                    [0.5] = 0.820,
                    // 3/4” nominal size.
                    [0.75] = 1.090,
                    // 1” nominal size.
                    [1] = 1.610,
                    // 1-1/4” nominal size.
                    [1.25] = 2.180,
                    // 1-1/2” nominal size.
                    [1.5] = 2.630,
                    // 2” nominal size.
                    [2] = 3.500,
                    // 2-1/2” nominal size.
                    [2.5] = 5.590,
                    // 3” nominal size.
                    [3] = 7.270,
                    // 3-1/2” nominal size.
                    [3.5] = 8.800,
                    // 4” nominal size.
                    [4] = 10.300,
                    // 5” nominal size.
                    [5] = 14.000,
                    // 6” nominal size.
                    [6] = 18.400
                }
            };

        /// <summary>
        /// Maximum wire count per conduit, keyed by nominal size in inches and then by material;
        /// callers weigh each wire at 0.016 per foot. Sizes 5 and 6 have no EMT or IMC entry and
        /// 3/8 inch has no row at all, so those lookups give 0 wires and the conduit is weighed
        /// without wire.
        /// </summary>
        private static readonly Dictionary<double, Dictionary<ConduitMaterialName, int>> conduitMaxWireData =
            new Dictionary<double, Dictionary<ConduitMaterialName, int>>
            {
                [0.5] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 12,
                    [ConduitMaterialName.RMC] = 13,
                    [ConduitMaterialName.SSMRC] = 13,
                    [ConduitMaterialName.ALRMC] = 13,
                    [ConduitMaterialName.IMC] = 14,
                    [ConduitMaterialName.PVCR40] = 11,
                    [ConduitMaterialName.PVCR80] = 9
                },
                [0.75] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 22,
                    [ConduitMaterialName.RMC] = 22,
                    [ConduitMaterialName.SSMRC] = 22,
                    [ConduitMaterialName.ALRMC] = 22,
                    [ConduitMaterialName.IMC] = 24,
                    [ConduitMaterialName.PVCR40] = 21,
                    [ConduitMaterialName.PVCR80] = 17
                },
                [1] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 35,
                    [ConduitMaterialName.RMC] = 36,
                    [ConduitMaterialName.SSMRC] = 36,
                    [ConduitMaterialName.ALRMC] = 36,
                    [ConduitMaterialName.IMC] = 39,
                    [ConduitMaterialName.PVCR40] = 34,
                    [ConduitMaterialName.PVCR80] = 28
                },
                [1.25] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 61,
                    [ConduitMaterialName.RMC] = 63,
                    [ConduitMaterialName.SSMRC] = 63,
                    [ConduitMaterialName.ALRMC] = 63,
                    [ConduitMaterialName.IMC] = 68,
                    [ConduitMaterialName.PVCR40] = 60,
                    [ConduitMaterialName.PVCR80] = 51
                },
                [1.5] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 84,
                    [ConduitMaterialName.RMC] = 85,
                    [ConduitMaterialName.SSMRC] = 85,
                    [ConduitMaterialName.ALRMC] = 85,
                    [ConduitMaterialName.IMC] = 91,
                    [ConduitMaterialName.PVCR40] = 82,
                    [ConduitMaterialName.PVCR80] = 70
                },
                [2] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 138,
                    [ConduitMaterialName.RMC] = 140,
                    [ConduitMaterialName.SSMRC] = 140,
                    [ConduitMaterialName.ALRMC] = 140,
                    [ConduitMaterialName.IMC] = 149,
                    [ConduitMaterialName.PVCR40] = 135,
                    [ConduitMaterialName.PVCR80] = 118
                },
                [2.5] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 241,
                    [ConduitMaterialName.RMC] = 200,
                    [ConduitMaterialName.SSMRC] = 200,
                    [ConduitMaterialName.ALRMC] = 200,
                    [ConduitMaterialName.IMC] = 211,
                    [ConduitMaterialName.PVCR40] = 193,
                    [ConduitMaterialName.PVCR80] = 170
                },
                [3] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 364,
                    [ConduitMaterialName.RMC] = 309,
                    [ConduitMaterialName.SSMRC] = 309,
                    [ConduitMaterialName.ALRMC] = 309,
                    [ConduitMaterialName.IMC] = 326,
                    [ConduitMaterialName.PVCR40] = 299,
                    [ConduitMaterialName.PVCR80] = 265
                },
                [3.5] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 476,
                    [ConduitMaterialName.RMC] = 412,
                    [ConduitMaterialName.SSMRC] = 412,
                    [ConduitMaterialName.ALRMC] = 412,
                    [ConduitMaterialName.IMC] = 436,
                    [ConduitMaterialName.PVCR40] = 401,
                    [ConduitMaterialName.PVCR80] = 358
                },
                [4] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.EMT] = 608,
                    [ConduitMaterialName.RMC] = 531,
                    [ConduitMaterialName.SSMRC] = 531,
                    [ConduitMaterialName.ALRMC] = 531,
                    [ConduitMaterialName.IMC] = 562,
                    [ConduitMaterialName.PVCR40] = 517,
                    [ConduitMaterialName.PVCR80] = 464
                },
                [5] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.RMC] = 833,
                    [ConduitMaterialName.SSMRC] = 833,
                    [ConduitMaterialName.ALRMC] = 833,
                    [ConduitMaterialName.PVCR40] = 815,
                    [ConduitMaterialName.PVCR80] = 736
                },
                [6] = new Dictionary<ConduitMaterialName, int>
                {
                    [ConduitMaterialName.RMC] = 1202,
                    [ConduitMaterialName.SSMRC] = 1202,
                    [ConduitMaterialName.ALRMC] = 1202,
                    [ConduitMaterialName.PVCR40] = 1178,
                    [ConduitMaterialName.PVCR80] = 1055
                }
            };

        /// <summary>
        /// Elements making up one span, merged from every traversal that reached its key.
        /// CachedWeight is set only by a GetSpanWeight call without exclusions and lasts until
        /// BuildHangerSpanData replaces the dictionary.
        /// </summary>
        private class HangerSpanData
        {
            public HashSet<ElementId> ElementIds { get; } = new HashSet<ElementId>();
            public double? CachedWeight { get; set; }
        }

        /// <summary>
        /// Links one hanger to one span key. LoadFactor is 0.5 for a span between two hangers,
        /// which each hanger registers from its own side under the same ordered key, and 1.0 for an
        /// open span. HostMepId and StartConnectorKey record the hosted element and the end the
        /// walk started from, which GetHostedSpanLength uses to measure that element's stretch
        /// inside the span.
        /// </summary>
        private class HangerSpanReference
        {
            public ElementId HangerId { get; set; }
            public string SpanKey { get; set; }
            public ElementId HostMepId { get; set; }
            public string StartConnectorKey { get; set; }
            public double LoadFactor { get; set; }
        }

        /// <summary>
        /// One row of the span summary. SpanWeight is what the element adds to the span after any
        /// split by membership count; the other weights are the logged breakdown.
        /// </summary>
        private class SpanElementContributionDiagnostics
        {
            public int ElementId { get; set; }
            public string ElementCategory { get; set; }
            public double ElementWeightWithoutInsulationWater { get; set; }
            public double InsulationWeight { get; set; }
            public double WaterWeight { get; set; }
            public string SegmentType { get; set; }
            public string ElementDescription { get; set; }
            public double? FullLength { get; set; }
            public double? SpanLength { get; set; }
            public double OverallWeight { get; set; }
            public double SpanWeight { get; set; }
        }

        /// <summary>
        /// One row of a hanger's direct-load log, holding the lengths and weights for a single
        /// element the hanger hosts.
        /// </summary>
        private class DirectWeightDetail
        {
            public int ElementId { get; set; }
            public string ElementCategory { get; set; }
            public double ElementWeightWithoutInsulationWater { get; set; }
            public double TotalElementWeight { get; set; }
            public double? ContributingFraction { get; set; }
            public double? SupportedLength { get; set; }
            public double SharedLength { get; set; }
            public double? SupportedFraction { get; set; }
            public double SupportedMepWeight { get; set; }
            public double InsulationWeight { get; set; }
            public double WaterWeight { get; set; }
            public double TotalWeight { get; set; }
        }

        /// <summary>
        /// Per-element row of the MEP summary. Nullable fields stay null when they do not apply to
        /// the element's kind, and the log prints only the fields that have values.
        /// </summary>
        private class MepSummaryDiagnostics
        {
            public int ElementId { get; set; }
            public string ElementCategory { get; set; }
            public string TypeName { get; set; }
            public double ElementWeight { get; set; }
            public double InsulationWeight { get; set; }
            public double WaterWeight { get; set; }
            public double TotalWeight { get; set; }
            public string DirectWeightParameterName { get; set; }
            public string Material { get; set; }
            public double? DiameterInches { get; set; }
            public double? LengthFeet { get; set; }
            public double? ConduitWeightPerFoot { get; set; }
            public double? WireWeightPerFoot { get; set; }
            public double? TotalWeightPerFoot { get; set; }
            public double? PipeDensity { get; set; }
            public double? PipeVolume { get; set; }
            public string DuctMetalType { get; set; }
            public int? DuctGauge { get; set; }
            public double? DuctWeightPerSquareFoot { get; set; }
            public double? DuctSurfaceAreaSquareFeet { get; set; }
            public string WeightLookupFailure { get; set; }
        }

        /// <summary>
        /// Conduit part of the MEP summary; the per-foot values stay null when the type mapping,
        /// diameter or table lookup fails.
        /// </summary>
        private class ConduitSummaryDetails
        {
            public string Material { get; set; }
            public double? DiameterInches { get; set; }
            public double? ConduitWeightPerFoot { get; set; }
            public double? WireWeightPerFoot { get; set; }
            public double? TotalWeightPerFoot { get; set; }
        }

        /// <summary>
        /// Duct part of the MEP summary. WeightLookupFailure is set when a gauge was read but the
        /// gauge table has no entry for it.
        /// </summary>
        private class DuctSummaryDetails
        {
            public string MetalType { get; set; }
            public int? Gauge { get; set; }
            public double? WeightPerSquareFoot { get; set; }
            public double? SurfaceAreaSquareFeet { get; set; }
            public string WeightLookupFailure { get; set; }
        }

        /// <summary>
        /// Selects which gauge-to-weight table TryGetWeightPerSquareFoot uses.
        /// </summary>
        private enum MetalType
        {
            Aluminum,
            GalvanizedSteel,
            Steel,
            StainlessSteel
        }

        /// <summary>
        /// Sets the Z component to zero, e.g. for computation in the x-y plane.
        /// </summary>
        private static XYZ SetZToZero(XYZ xyz)
        {
            return new XYZ(xyz.X, xyz.Y, 0);
        }

        /// <summary>
        /// The Format helpers round values for the log only and print a null as n/a. Lengths,
        /// diameters and areas keep two decimals, per-foot and volume figures three.
        /// </summary>
        private static string FormatLengthForLog(double? length)
        {
            return length.HasValue ? Math.Round(length.Value, 2).ToString() : "n/a";
        }

        private static string FormatMassForLog(double mass)
        {
            // Mass stays in Revit internal units through every calculation; it is converted back
            // to pounds only here, for display.
            return Math.Round(UnitUtils.ConvertFromInternalUnits(mass, UnitTypeId.PoundsMass), 2).ToString();
        }

        private static string FormatDiameterForLog(double? diameterInches)
        {
            return diameterInches.HasValue ? Math.Round(diameterInches.Value, 2).ToString() : "n/a";
        }

        private static string FormatWeightPerFootForLog(double? weightPerFoot)
        {
            return weightPerFoot.HasValue ? Math.Round(weightPerFoot.Value, 3).ToString() : "n/a";
        }

        private static string FormatWeightPerSquareFootForLog(double? weightPerSquareFoot)
        {
            return weightPerSquareFoot.HasValue ? Math.Round(weightPerSquareFoot.Value, 3).ToString() : "n/a";
        }

        private static string FormatDensityForLog(double? density)
        {
            // Density is converted from internal units to lb/ft³ for display.
            return density.HasValue
                ? Math.Round(UnitUtils.ConvertFromInternalUnits(density.Value, UnitTypeId.PoundsMassPerCubicFoot), 3).ToString()
                : "n/a";
        }

        private static string FormatVolumeForLog(double? volume)
        {
            return volume.HasValue ? Math.Round(volume.Value, 3).ToString() : "n/a";
        }

        private static string FormatAreaForLog(double? area)
        {
            return area.HasValue ? Math.Round(area.Value, 2).ToString() : "n/a";
        }

        private static string FormatFractionForLog(double? fraction)
        {
            // A fraction is printed as a whole percent, for example 0.254 becomes 25.
            return fraction.HasValue ? Math.Round(fraction.Value * 100, 0).ToString() : "n/a";
        }

        private static string GetTotalWeightLabel(double insulationWeight, double waterWeight)
        {
            // The label names whichever of insulation and water add weight, so a dry, uninsulated
            // element is shown under the plain Weight label.
            var hasInsulationWeight = insulationWeight > 0;
            var hasWaterWeight = waterWeight > 0;

            if (hasInsulationWeight && hasWaterWeight)
            {
                return "Total Weight (Element + Insulation + Water)";
            }

            if (hasInsulationWeight)
            {
                return "Total Weight (Element + Insulation)";
            }

            if (hasWaterWeight)
            {
                return "Total Weight (Element + Water)";
            }

            return "Weight";
        }

        private static string GetElementWeightLabel(MepSummaryDiagnostics mepSummary)
        {
            // When a weight override parameter supplied the element weight, its name replaces the
            // generic label.
            return string.IsNullOrWhiteSpace(mepSummary.DirectWeightParameterName)
                ? "Element Weight"
                : mepSummary.DirectWeightParameterName;
        }

        private static double? GetCurveLength(Element element)
        {
            // Only curve-based elements have a length; fittings and other point-based elements
            // give null, and callers then skip length-based insulation and water.
            if (!(element?.Location is LocationCurve locationCurve))
            {
                return null;
            }

            return locationCurve.Curve.Length;
        }

        private static string ElementIdsToString(IEnumerable<ElementId> elementIds)
        {
            // Null and invalid ids are dropped and the rest sorted by integer value, so the member
            // list reads the same on every run.
            var sortedIds = elementIds?.Where(q => q != null && q != ElementId.InvalidElementId)
                .Select(q => q.GetValue_Integer())
                .OrderBy(q => q)
                .ToList();

            return sortedIds == null || !sortedIds.Any()
                ? "None"
                : string.Join(", ", sortedIds);
        }

        private static HashSet<int> GetRelevantMepCategoryIds(IEnumerable<DirectShape> hangers)
        {
            // Collects the categories of the elements hosted by the given hangers. Span walks are
            // limited to these categories and their matching fittings, so a walk from a pipe
            // hanger stops when it reaches a duct.
            var relevantCategoryIds = new HashSet<int>();
            var hangerElements = hangers?.Where(q => q != null && q.IsValidObject).ToList();

            if (hangerElements == null)
            {
                return relevantCategoryIds;
            }

            foreach (var hanger in hangerElements)
            {
                // Hangers without a location are skipped; GetHangerLocation has already shown the
                // health-checker alert for them.
                var hangerLocation = GetHangerLocation(hanger);

                if (hangerLocation == null)
                {
                    continue;
                }

                foreach (var mep in GetGalrinixForHanger(hanger, hangerLocation))
                {
                    if (mep?.Category?.Id != null)
                    {
                        relevantCategoryIds.Add(mep.Category.Id.GetValue_Integer());
                    }
                }
            }

            return relevantCategoryIds;
        }

        private static bool IsRelevantMepCategory(Element element, HashSet<int> relevantCategoryIds)
        {
            // An element with no category can never be relevant.
            if (element == null || element.Category?.Id == null)
            {
                return false;
            }

            if (relevantCategoryIds == null || relevantCategoryIds.Count == 0)
            {
                // An empty or missing set means no filter, so every categorised element passes.
                return true;
            }

            var categoryId = element.Category.Id.GetValue_Integer();

            if (relevantCategoryIds.Contains(categoryId))
            {
                return true;
            }

            // A fitting passes when its run category is present, so a pipe fitting is relevant for
            // a set that holds only pipes.
            return IsRelevantFittingCategory(categoryId, relevantCategoryIds);
        }

        private static bool IsRelevantFittingCategory(int categoryId, HashSet<int> relevantCategoryIds)
        {
            if (relevantCategoryIds == null || relevantCategoryIds.Count == 0)
            {
                return false;
            }

            // Each fitting category maps to the run categories it joins: duct fittings to ducts,
            // pipe fittings to pipes or fabrication pipework, conduit fittings to conduit. Every
            // other category is rejected here.
            if (categoryId == (int)BuiltInCategory.OST_DuctFitting)
            {
                return relevantCategoryIds.Contains((int)BuiltInCategory.OST_DuctCurves);
            }

            if (categoryId == (int)BuiltInCategory.OST_PipeFitting)
            {
                return relevantCategoryIds.Contains((int)BuiltInCategory.OST_PipeCurves)
                    || relevantCategoryIds.Contains((int)BuiltInCategory.OST_FabricationPipework);
            }

            if (categoryId == (int)BuiltInCategory.OST_ConduitFitting)
            {
                return relevantCategoryIds.Contains((int)BuiltInCategory.OST_Conduit);
            }

            return false;
        }

        /// <summary>
        /// Tables built for every category (an empty set) cover any hanger, and a hanger with no
        /// MEP (an empty required set) is covered by any tables.
        /// </summary>
        private static bool CoversCategorySet(HashSet<int> built, HashSet<int> required)
        {
            return built.Count == 0 || built.IsSupersetOf(required);
        }

        /// <summary>
        /// Computes and stores hanger load for hanger.
        /// </summary>
        private static void ComputeHangerLoad_Impl(DirectShape hanger)
        {
            // Sequence for one hanger: read rod positions and the hanger location, weigh the
            // supported part of each hosted element and split it over the rods where the element
            // passes the hanger, add the hanger's share of its spans at the hanger origin, then
            // write per-rod loads, percentages and the total. Span contributions come from the
            // tables built by BuildHangerSpanData; without them only direct loads are counted.
            try
            {
                if (hanger == null || !hanger.IsValidObject) return;

                // Each hanger opens its own block in the log.
                WriteToLog(Environment.NewLine + $"HANGER {hanger.Id.GetValue_Integer()}");

                var hangerDocument = hanger.Document;
                // One transaction per hanger. In a batch these sit inside the caller's transaction
                // group, which merges them into one undo step.
                using (var t = new Transaction(hangerDocument, "Compute Point Load"))
                {
                    var transactionStarted = false;

                    try
                    {
                        t.Start();
                        transactionStarted = true;
                    }
                    catch
                    {
                        // Older batch paths can already have an active transaction open.
                    }

                    // PointData[] is the data stored by the hanger containing the X-Y positions of rod ends
                    PointData[] pointData = HangerParametersUtils.GetRodsPointData(hanger).ToArray();
                    // Rod ends come from the hanger's stored point data; their Z values are
                    // discarded before any distance is measured.
                    var numRods = pointData.Length;

                    // With no rods there is nowhere to put a load. Returning here leaves an open
                    // transaction to be rolled back when the using block disposes it.
                    if (numRods == 0) return;

                    // This will be the hanger X-Y location
                    var hangerLocation = GetHangerLocation(hanger);

                    // Without a location there is no point to project onto the elements, so
                    // nothing is written for this hanger.
                    if (hangerLocation == null) return;

                    // Each element's load is split across the rods in proportion to 1/distance from
                    // the rod's X-Y position to where the element crosses the hanger.
                    // totalHangerLoad is the sum of the rod forces, contributedTotalLoad the sum of
                    // the directly supported weights; forcesByRod tracks the load of each rod.
                    var totalHangerLoad = 0.0;
                    var contributedTotalLoad = 0.0;
                    // Sized for three rods: the force loops and the stored parameters always index
                    // 0..2, whatever pointData.Length is.
                    var forcesByRod = new List<double> { 0.0, 0.0, 0.0 };
                    var directWeightDetails = new List<DirectWeightDetail>();
                    // The insulation table is read once per hanger and reused for every element
                    // and for the full-length totals below.
                    var insulationWeights =
                        new GlobalHangerSettingStoringUtils(true).GetSettings().PointLoadSettings.InsulationWeights;

                    // Get all connected pipes
                    var hangerDocumentInfo = HangerUtils.GetDocumentInfo(hanger);
                    // Only elements whose scope covers the hanger location are weighed, so an
                    // element the hanger sits beyond is left out.
                    var mepElementIsts = GetGalrinixForHanger(hanger, hangerLocation);
                    foreach (var mep in mepElementIsts)
                    {
                        // Every hosted element is logged here, even one that adds no weight; only
                        // elements with a positive total get a detail block later.
                        WriteToLog($"-- {mep.Id.GetValue_Integer()} {GetElementCategoryForLog(mep)}");

                        // Hangers on this element, which can include the current one. Its own
                        // point projects to the same curve parameter and is ignored when
                        // GetSupportedLength looks for neighbours.
                        var hostedDirectShapes = GetHangersOnElement(mep, hangerDocumentInfo);

                        // Note: we're using the X-Y distance so the problem is reduced to two dimensions.
                        // We split the length into the section between the end of the pipe and the current hanger
                        // and then split up the distance to other hangers equally between both hangers.
                        var supportedLength = GetSupportedLength(mep, hangerLocation,
                            hostedDirectShapes
                            .Where(q => HangerUtils.ExtractHangerTransform(q) != null)
                            .Select(q => HangerUtils.ExtractHangerTransform(q).Origin));
                        // Length of this mep that already lies in a shared span hosted on it is
                        // taken off the directly supported length so the same run is not counted
                        // twice. The result is clamped at 0.
                        var hostedSharedSpanLength = GetHostedSharedSpanLength(hanger, mep, hangerLocation,
                            hangerDocumentInfo);

                        if (hostedSharedSpanLength > 0)
                        {
                            // For example, 7 ft supported with 3 ft already in a shared span
                            // leaves 4 ft, while 2 ft with 3 ft shared leaves 0.
                            supportedLength = Math.Max(0, supportedLength - hostedSharedSpanLength);
                        }

                        // Determine the weight of the mep that is supported by its hanger
                        var supportedMepWeight = GetSupportedMepWeight(mep, supportedLength);
                        // Dry plus water weight for the supported length; insulation is added
                        // below to give the total this hanger carries from the element.
                        var directlySupportedMepWeight = supportedMepWeight;
                        var supportedElementWeight = 0.0;
                        var waterWeight = 0.0;
                        var supportedMepLocationCurve = mep.Location as LocationCurve;

                        if (supportedMepLocationCurve != null && supportedMepLocationCurve.Curve.Length > 0)
                        {
                            // Dry weight prorated by length, for example a 100 lb, 20 ft element
                            // with 5 ft supported gives 25 lb.
                            supportedElementWeight = GetMepWeight(mep) *
                                (supportedLength / supportedMepLocationCurve.Curve.Length);
                            // Whatever the supported weight holds beyond the prorated dry element
                            // weight is water. It is 0 when water weight is turned off or the
                            // element is not a pipe.
                            waterWeight = supportedMepWeight - supportedElementWeight;
                        }

                        // Insulation is weighed over the supported length only, and only when the
                        // element's insulation type matches an entry in the settings.
                        var supportedInsulationWeight = GetInsulationWeight(mep, supportedLength, insulationWeights);
                        if (supportedInsulationWeight > 0)
                        {
                            directlySupportedMepWeight += supportedInsulationWeight;
                        }

                        double? supportedFraction = null;
                        double totalAssignedElementWeight;
                        double? contributingFraction = null;

                        if (mep.Location is LocationCurve l && l.Curve.Length > 0)
                        {
                            // For example, 5 ft supported on a 20 ft element gives 0.25.
                            supportedFraction = supportedLength / l.Curve.Length;

                            var elementWeightWithoutInsulationWater = GetMepWeight(mep);
                            // Water over the whole element length: the full-length supported
                            // weight minus the dry element weight.
                            var waterWeightWithoutInsulationWaterTotal =
                                GetSupportedMepWeight(mep, l.Curve.Length) - elementWeightWithoutInsulationWater;
                            // Full-length total of dry weight, water and insulation, which is the
                            // denominator for contributingFraction below.
                            totalAssignedElementWeight = elementWeightWithoutInsulationWater +
                                waterWeightWithoutInsulationWaterTotal +
                                GetInsulationWeight(mep, l.Curve.Length, insulationWeights);
                        }
                        else
                        {
                            // Without a usable curve the element's full computed weight is the
                            // total. No adjacent elements are passed, so a family-instance fitting
                            // weighs 0 here unless m_weight is set.
                            totalAssignedElementWeight = GetMepWeight(mep);
                        }

                        if (totalAssignedElementWeight > 0)
                        {
                            // Share of the element's full weight (dry + water + insulation) that
                            // this hanger carries directly. For example, 30 lb of 120 lb gives
                            // 0.25. It stays null when the element weighs nothing.
                            contributingFraction = directlySupportedMepWeight / totalAssignedElementWeight;
                        }

                        // The detail records weights before projection, so elements that never
                        // reach the rods are still listed.
                        directWeightDetails.Add(new DirectWeightDetail
                        {
                            ElementId = mep.Id.GetValue_Integer(),
                            ElementCategory = GetElementCategoryForLog(mep),
                            ElementWeightWithoutInsulationWater = supportedElementWeight,
                            TotalElementWeight = totalAssignedElementWeight,
                            ContributingFraction = contributingFraction,
                            SupportedLength = supportedLength,
                            SharedLength = hostedSharedSpanLength,
                            SupportedFraction = supportedFraction,
                            SupportedMepWeight = supportedMepWeight,
                            InsulationWeight = supportedInsulationWeight,
                            WaterWeight = waterWeight,
                            TotalWeight = directlySupportedMepWeight
                        });

                        // Find all intersection points between the supported length and the mep location
                        // and determine the X-Y position of each rod
                        if (!(mep.Location is LocationCurve locationCurve))
                        {
                            // Non-curve elements still add to the logged total, but they cannot be
                            // projected, so they put no force on any rod.
                            contributedTotalLoad += directlySupportedMepWeight;
                            continue;
                        }

                        // The logged total counts this element before the projection check below
                        // can skip it.
                        contributedTotalLoad += directlySupportedMepWeight;

                        // Project returns the nearest point on the element's curve to the hanger
                        // origin, which is taken as where the element crosses the hanger.
                        var interResult = locationCurve.Curve.Project(hangerLocation);

                        // If the hanger cannot be projected onto the curve, the weight was already
                        // added to the logged total but never reaches the rods, so the logged
                        // total and the stored rod forces can differ.
                        if (interResult == null)
                        {
                            continue;
                        }

                        // The crossing point is flattened to Z = 0 like the rod ends, so only plan
                        // distances steer the split. The weight handed to ComputeRodLoad is scaled
                        // by 32.174, so rod values are in that scaled unit while the logged totals
                        // stay in mass units.
                        var intersectionXyzAtZeroCurrent = SetZtoZero(interResult.XYZPoint);

                        // Project the supported weight onto each rod based on how close it is to the hanger's
                        // horizontal location. Rods closer to where the pipe is intersecting the hanger get more load.
                        var forcesByCurrentRod = ComputeRodLoad(directlySupportedMepWeight * 32.174,
                            pointData.Select(q => SetZToZero(PointDataToXYZ(q))).ToList(),
                            intersectionXyzAtZeroCurrent);

                        // Add the load calculated for the current rod to the running total
                        for (var j = 0; j < 3; j++)
                        {
                            // ComputeRodLoad returns exactly three entries, matching the three
                            // running totals.
                            forcesByRod[j] += forcesByCurrentRod[j];
                        }
                    }

                    // Also include load from the spans between this hanger and its adjacent hangers.
                    var additionalSpanLoad = GetAdditionalHangerSpanLoad(hanger, hangerDocument,
                        hangerDocumentInfo, AllHostedMepElementIds);

                    // additionalSpanLoad was computed with AllHostedMepElementIds excluded, so
                    // elements already weighed through their supported length above are not added
                    // a second time.
                    if (additionalSpanLoad > 0)
                    {
                        // Span load has no single crossing point, so it is split by the rods'
                        // distances from the hanger origin instead.
                        var forcesByCurrentRod = ComputeRodLoad(additionalSpanLoad * 32.174,
                            pointData.Select(q => SetZToZero(PointDataToXYZ(q))).ToList(),
                            SetZtoZero(hangerLocation));

                        for (var j = 0; j < 3; j++)
                        {
                            forcesByRod[j] += forcesByCurrentRod[j];
                        }
                    }

                    // hanger load = sum of element weights * gravity constant
                    totalHangerLoad += forcesByRod.Sum();

                    // Only elements with a positive directly supported weight get a detail block.
                    foreach (var detail in directWeightDetails.Where(q => q.TotalWeight > 0))
                    {
                        var weightLabel = GetTotalWeightLabel(detail.InsulationWeight, detail.WaterWeight);

                        // The dry element weight gets its own line only when water or insulation
                        // make the total differ from it.
                        var logMessage =
                            $"  Component with directly supported weight: {detail.ElementId} {detail.ElementCategory}" + Environment.NewLine +
                            $"    Length in Shared Span: {FormatLengthForLog(detail.SharedLength)} " + Environment.NewLine +
                            $"    Directly Supported Length: {FormatLengthForLog(detail.SupportedLength)} " + Environment.NewLine +
                            $"    Directly Supported Fraction: {FormatFractionForLog(detail.SupportedFraction)}%" + Environment.NewLine +
                            ((DifferentWeights(detail.TotalWeight, detail.ElementWeightWithoutInsulationWater))
                            ? $"    Directly Supported {weightLabel}: {FormatMassForLog(detail.TotalWeight)} " + Environment.NewLine +
                                $"      Element Weight: {FormatMassForLog(detail.ElementWeightWithoutInsulationWater)} " + Environment.NewLine
                            : $"    Directly Supported {weightLabel}: {FormatMassForLog(detail.TotalWeight)} "+ Environment.NewLine) +
                            (detail.InsulationWeight > 0 ? $"      Insulation Weight: {FormatMassForLog(detail.InsulationWeight)} " + Environment.NewLine : string.Empty) +
                            (detail.WaterWeight > 0 ? $"      Water Weight: {FormatMassForLog(detail.WaterWeight)} " + Environment.NewLine : string.Empty);

                        WriteToLog(logMessage);
                    }

                    // The logged load is the unscaled mass of direct plus span weight; besides the
                    // 32.174 scale, it also counts elements that could not be projected onto the
                    // rods.
                    WriteToLog($"  Total Load={FormatMassForLog(contributedTotalLoad + additionalSpanLoad)}");
                    // Running total for the final log line; ComputeHangerLoadWithProgress resets
                    // it before each batch.
                    TotalLoadOnAllHangersForLog += contributedTotalLoad + additionalSpanLoad;

                    // Save X/Y/Z values for rods
                    for (var i = 0; i < 3; i++)
                    {
                        // Rod parameters are numbered from 1, so rod index 0 writes the parameters
                        // ending in 1.
                        var k = i + 1;
                        var paramName = "m_hanger_pointload_" + k;
                        var p = hanger.LookupParameter(paramName);
                        var force = forcesByRod[i];

                        // A hanger family without a rod parameter skips that rod silently; the
                        // other rods are still written.
                        if (p != null)
                        {
                            p.Set(force);
                        }

                        var pp = hanger.LookupParameter("m_hanger_pointload_distribution_percent_" + k);

                        // Guards against dividing by zero. With no load, every distribution
                        // percent is written as 0.
                        if (totalHangerLoad > 0)
                        {
                            // For example, rod forces of 30, 10 and 10 give 60, 20 and 20 percent,
                            // rounded to one decimal.
                            var p1 = 100 * force / totalHangerLoad;
                            pp?.Set(Math.Round(p1, 1));
                        }
                        else
                        {
                            pp?.Set(0);
                        }
                    }

                    // The stored total is the sum of the three rod forces, in the same scaled
                    // unit, and leaves out any weight that never reached the rods. It is written
                    // only when the parameter exists.
                    hanger.LookupParameter("m_hanger_pointload_total")?.Set(totalHangerLoad);

                    // When this code did not start the transaction, the changes are left in
                    // whatever transaction was already open.
                    if (transactionStarted)
                    {
                        t.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so one failing hanger does not abort the batch. Any
                // changes made before the error are rolled back when the transaction is disposed.
                Log.Instance.Info($"PointLoad error in ComputeHangerLoad_Impl for hanger id {hanger.Id}: {e.Message}");
            }
        }

        /// <summary>
        /// Only the hosted galrinix whose scope covers the hanger's location are returned, so a hanger
        /// sitting near an element's end can drop that element.
        /// </summary>
        private static List<Element> GetGalrinixForHanger(DirectShape hanger, XYZ hangerLocation)
        {
            // Hanger properties name hosted elements by id; they are resolved in the MEP document,
            // which may differ from the hanger's own, and ids that no longer resolve are dropped.
            var properties = HangerParametersUtils.GetHangerProperties(hanger);
            var documentInfo = HangerUtils.GetDocumentInfo(hanger, properties);

            return properties.MepIds
                .Select(q => documentInfo.MepDocument.GetElement(q))
                .Where(q => q != null)
                .Where(q => HangerAlignUtils.isHangerInMEPScope(hangerLocation, q))
                .ToList();
        }

        /// <summary>
        /// A missing transform is retried once after Regenerate. If it is still missing, the
        /// health-checker alert is shown and null is returned, so callers must skip the hanger.
        /// </summary>
        private static XYZ GetHangerLocation(DirectShape hanger)
        {
            // Returns the hanger origin in its document's coordinates, Z included; callers flatten
            // it where plan distance is needed.
            var transform = HangerUtils.ExtractHangerTransform(hanger);
            
            if (transform == null)
            {
                try
                {
                    // Any error from Regenerate is ignored; the second read of the transform then
                    // decides the outcome.
                    hanger.Document.Regenerate();
                }
                catch
                {
                }

                transform = HangerUtils.ExtractHangerTransform(hanger);
            }

            if (transform == null)
            {
                ShowHealthCheckerMessage();

                return null;
            }

            return transform.Origin;
        }

        private static string ElementInfo(Element e)
        {
            // Used in span diagnostics; the element's category must not be null here.
            return e.Category.Name + " " + e.Name + " " + e.Id.GetValue_Integer();
        }

        /// <summary>
        /// Prefers the type's family name, which is more specific than the category, and falls back
        /// to the category name and then Unknown.
        /// </summary>
        private static string GetElementCategoryForLog(Element element)
        {
            if (element == null)
            {
                return "Unknown";
            }

            var typeId = element.GetTypeId();

            if (typeId != null && typeId != ElementId.InvalidElementId)
            {
                if (element.Document.GetElement(typeId) is ElementType elementType &&
                    !string.IsNullOrWhiteSpace(elementType.FamilyName))
                {
                    return elementType.FamilyName;
                }
            }

            return element.Category?.Name ?? "Unknown";
        }

        private static string GetElementTypeNameForLog(Element element)
        {
            if (element == null)
            {
                return null;
            }

            // A blank name becomes null so the log line leaves the type name out.
            var typeName = element.Name;
            return string.IsNullOrWhiteSpace(typeName) ? null : typeName;
        }

        private static double GetInsulationWeight(Element mep,
            double length,
            ObservableCollection<InsulationWeight> insulationWeights)
        {
            // Insulation material
            var param = mep.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE);

            if (param != null)
            {
                // The displayed value holds the insulation type name, which is cut to the part
                // after the discipline prefix before matching.
                var paramStr = param.AsValueString();
                var insulationSpecWithoutDiscipline = GetInsulationNameAfterDiscipline(paramStr);
                // Matching is exact and case-sensitive, and the first settings entry with that
                // name wins.
                var density = insulationWeights.FirstOrDefault(q => q.Name == insulationSpecWithoutDiscipline)?.Density;

                if (density == null)
                {
                    return 0;
                }

                // Insulation is weighed as configured density (per length) × length. An insulation
                // name with no match in the settings adds nothing.
                return UnitUtils.ConvertToInternalUnits(length * (double)density, UnitTypeId.PoundsMass);
            }

            return 0;
        }

        /// <summary>
        /// Computes the forces (distributed load) of a rod for given rod positions in x-y plane.
        /// Rod with the center of gravity of a mep will take more load than other rods.
        /// If center of gravity is over a rod, that rod will take all the load.
        /// </summary>
        /// <param name="totalWeight">Total weight</param>
        /// <param name="rodPositions">Rod X-Y positions</param>
        /// <param name="cg">X-Y center of gravity position</param>
        private static List<double> ComputeRodLoad(double totalWeight, List<XYZ> rodPositions, XYZ cg)
        {
            // Each rod gets a share proportional to 1/distance from cg, and the shares add up to
            // totalWeight. DistanceTo is a full 3D distance, so callers flatten both rods and cg
            // to Z = 0 first.
            var numPoint = rodPositions.Count;
            var vals = new double[numPoint];
            var cgIsOverRod = false;
            var cgIsOverWhichRod = -1;

            for (var i = 0; i < numPoint; i++)
            {
                var dist = rodPositions[i].DistanceTo(cg);
                // A rod within 1e-8 ft of the centre of gravity would make 1/dist blow up, so it
                // is flagged and later takes the whole load instead.
                if (dist < 0.00000001)
                {
                    cgIsOverRod = true;
                    cgIsOverWhichRod = i;
                }

                // A coincident rod gets weight 0 here; it receives the whole load through the
                // cgIsOverRod branch instead.
                vals[i] = dist < 0.00000001 ? 0 : 1.0 / dist;
            }

            // Sized for three rods; with fewer rods the missing entries stay 0.
            var forces = new List<double> { 0, 0, 0 };

            // If center of gravity is over a rod, that rod will take all the load.
            if (cgIsOverRod)
            {
                // If several rods coincide with the cg, the last one found takes everything.
                forces[cgIsOverWhichRod] = totalWeight;
            }
            // Else, rods will take distributed load based on the distance between the rod
            // and the center of gravity. Inverse of the distance is the force of the element on the rod
            else
            {
                // Example: rods 1, 3 and 3 ft away give weights 1, 1/3 and 1/3, total 5/3, so the
                // forces are 60, 20 and 20 percent of totalWeight.
                var total = vals.Sum();

                for (var i = 0; i < numPoint; i++)
                {
                    forces[i] = vals[i] / total * totalWeight;
                }
            }

            return forces.ToList();
        }

        /// <summary>
        /// The part of the insulation type name after the first ": " is matched against the names
        /// in the settings. The regex is greedy, so a name with several colons splits at the last
        /// ": ". A name with no ": " gives null, and that matches nothing.
        /// </summary>
        private static string GetInsulationNameAfterDiscipline(string s)
        {
            //"Ins: 2" HVAC " (Estimation for 12.70 mm)"
            //Or
            //"Pipe Ins: Cold Jacket 1 (38.10mm)"
            Regex r = new Regex(@"^(.*):\s(.*)");
            // Example: "Pipe Ins: Cold Jacket 1 (38.10mm)" yields "Cold Jacket 1 (38.10mm)", which
            // must then match a settings name exactly.
            Match m = r.Match(s);

            if (m.Success)
            {
                return m.Groups[2].Value;
            }

            return null;
        }

        /// <summary>
        /// Computes hanger load for a collection of hangers with a progress bar.
        /// </summary>
        /// <param name="hangers">Collection of hangers</param>
        /// <returns>Number of processed hangers</returns>
        public static int ComputeHangerLoadWithProgress(IEnumerable<DirectShape> hangers)
        {
            // The sequence is enumerated several times below (Any, Count, First and the loop), so
            // a lazy query is re-run each time.
            if (hangers == null || !hangers.Any())
            {
                TaskDialog.Show("Status", "No hangers found.");
                return 0;
            }

            // The progress maximum is the count of hangers passed in, null or invalid ones
            // included.
            var formProgress = new ProgressForm("Computing Point Loads", "", hangers.Count(), true, true, true);
            var numHangersProcessed = 0;

            // The log goes one level above the user's temp folder and is deleted first, so each
            // batch starts a fresh file.
            logFile = Path.Combine(Path.GetTempPath(), "..", "BIMPro Hanger Point Load log.txt");

            if (File.Exists(logFile))
            {
                File.Delete(logFile);
            }

            // Span tables are built from the document's hanger list rather than only the passed
            // hangers, so a passed hanger can still find neighbours that were not passed in.
            var allHangers = HangerUtils.GetAllDirectShapeHangers(hangers.First().Document);
            // Categories come from the passed hangers only, which limits how far the span walks
            // reach.
            var relevantMepCategoryIds = GetRelevantMepCategoryIds(hangers);

            // Build a dictionary for current hanger span where
            // Key is 2 hanger ids (smallest in the front then larger id number), Value is a Hanger Span object
            // Targeted and originating hangers both end up in the same span object
            // Hangers adjacent to targeted hanger are also in the same span object
            BuildHangerSpanData(allHangers, relevantMepCategoryIds);

            var hangerElements = hangers.Where(q => q != null && q.IsValidObject).ToList();
            // Reset before the summaries and the loop so the final line reports only this batch.
            TotalLoadOnAllHangersForLog = 0.0;
            // The summaries are written before any load is computed. They also fill the span
            // weight cache and LoggedSpanSummaryKeys, so spans are not logged again per hanger.
            LogAllMepSummaries(hangerElements);
            LogAllSpanSummaries(hangerElements);

            using (var t = new TransactionGroup(hangers.First().Document, "Compute Point Loads"))
            {
                // The group starts before any per-hanger transaction so all of them can be merged
                // at the end.
                t.Start();
                // Each hanger runs through ComputeHangerLoad with false, so only that hanger is
                // recomputed; the tables built above already cover its categories and are reused
                // rather than rebuilt.
                foreach (var hanger in hangers)
                {
                    // On cancel the loop ends, but the total line is still written and the hangers
                    // already finished keep their results.
                    if (formProgress.IsCancelled)
                    {
                        formProgress.Close();
                        break;
                    }

                    // A failure on one hanger stops the whole batch. The count returned covers
                    // only the hangers that succeeded.
                    if (!ComputeHangerLoad(hanger, false))
                    {
                        break;
                    }

                    numHangersProcessed++;
                    formProgress.Increment();
                }

                WriteToLog(Environment.NewLine + "TOTAL LOAD ON ALL HANGERS: " + FormatMassForLog(TotalLoadOnAllHangersForLog));
                // Assimilate merges the per-hanger transactions into one undo step.
                t.Assimilate();
            }

            // Close also runs on cancel inside the loop; the form is closed here either way.
            formProgress.Close();

            return numHangersProcessed;
        }

        private static void ShowHealthCheckerMessage()
        {
            // The alert only informs the user; callers decide whether to skip the hanger or stop.
            var dialog = new TaskDialog("Alert")
            {
                TitleAutoPrefix = false,
                Id = "DALRONO_BIMPRO_HangerPointLoad_RunHealthChecker",
                MainInstruction = "Hanger health checker needs to run before computing hanger loads"
            };

            dialog.Show();
        }

        /// <summary>
        /// Computes hanger load for a hanger. Should only be called by ComputeHangerLoadWithProgress or post
        /// load flyout context menu.
        /// </summary>
        /// <param name="hanger">Hanger for which to compute the load.</param>
        /// <param name="computeAllHangersOnThisMep">
        /// Boolean for whether we should determine load for all hangers on same mep as the current hanger
        /// </param>
        public static bool ComputeHangerLoad(DirectShape hanger, bool computeAllHangersOnThisMep)
        {
            // Checks the hanger's transform, collects the hangers to run, makes sure the span
            // tables cover this hanger's categories, and runs ComputeHangerLoad_Impl on each.
            // Returns false for a null or invalid hanger, a missing transform or any exception,
            // and in a batch a false result stops the loop.
            try
            {
                if (hanger == null || !hanger.IsValidObject) return false;
                var hangerDocument = hanger.Document;
                var transform = HangerUtils.ExtractHangerTransform(hanger);

                if (transform == null)
                {
                    try
                    {
                        hangerDocument.Regenerate();
                    }
                    catch
                    {
                    }
                }

                // The transform is read again in either case; a second null means the hanger has
                // not been prepared and the alert is shown.
                transform = HangerUtils.ExtractHangerTransform(hanger);

                if (transform == null)
                {
                    ShowHealthCheckerMessage();

                    return false;
                }

                var properties = HangerParametersUtils.GetHangerProperties(hanger);
                var documentInfo = HangerUtils.GetDocumentInfo(hanger, properties);
                // Deferred query: the scope filter runs when it is enumerated, which happens only
                // in the loop below when all hangers on the element are requested.
                var mepElementIsts = properties.MepIds
                    .Select(q => documentInfo.MepDocument.GetElement(q))
                    .Where(q => q != null && HangerAlignUtils.isHangerInMEPScope(transform.Origin, q));

                // With computeAllHangersOnThisMep, every other hanger on the same galrinix is
                // recomputed too, because moving one hanger changes the spans its neighbours
                // share.
                var hangersToRun = new List<DirectShape> { hanger };

                if (computeAllHangersOnThisMep)
                {
                    foreach (Element mep in mepElementIsts)
                    {
                        // Skip current hanger since it's already in the list of hangers to run for
                        if (mep.Id == hanger.Id)
                        {
                            continue;
                        }

                        // hostedDirectShapes is list of local and cross-file hangers on this mep
                        var hostedDirectShapes = GetHangersOnElement(mep, documentInfo)
                            .Where(q => !hangersToRun.Select(w => w.Id).Contains(q.Id));

                        // Already-queued hangers are filtered out first, so a hanger shared by two
                        // elements runs only once.
                        hangersToRun.AddRange(hostedDirectShapes);
                    }
                }

                // Only this hanger's categories are needed to decide whether the existing tables
                // are enough.
                var relevantMepCategoryIds = GetRelevantMepCategoryIds(new[] { hanger });

                // Span tables are rebuilt when missing or when this hanger's mep categories are not
                // covered by those they were built for. Otherwise the tables from a previous run are
                // reused.
                if (HangerSpanDictionary == null || HangerIdsByMepElement == null ||
                    !CoversCategorySet(CurrentRelevantMepCategoryIds, relevantMepCategoryIds))
                {
                    // A rebuild covers the document's hangers but only this hanger's categories,
                    // and it resets every span, cache and logging field.
                    BuildHangerSpanData(HangerUtils.GetAllDirectShapeHangers(hanger.Document), relevantMepCategoryIds);
                }

                foreach (var hangerToRun in hangersToRun)
                {
                    // Each queued hanger opens its own transaction; an error inside one is logged
                    // there without stopping the others.
                    ComputeHangerLoad_Impl(hangerToRun);
                }
            }
            catch (System.Exception e)
            {
                Log.Instance.Info($"PointLoad error in ComputeHangerLoad: hanger id {hanger.Id}: {e.Message}");

                return false;
            }

            return true;
        }

        private static XYZ PointDataToXYZ(PointData pointData)
        {
            // Copies the stored point into a Revit XYZ; Z is kept here and dropped by the callers.
            return new XYZ(pointData.Point.X, pointData.Point.Y, pointData.Point.Z);
        }

        private static XYZ ChangePointZ(XYZ xyz, double z)
        {
            return new XYZ(xyz.X, xyz.Y, z);
        }

        private static XYZ SetZtoZero(XYZ xyz)
        {
            return ChangePointZ(xyz, 0);
        }

        /// <summary>
        /// Gets all hangers on a mep element.
        /// </summary>
        /// <param name="e">Mep element</param>
        /// <returns>Collection of hangers</returns>
        private static List<DirectShape> GetHangersOnElement(Element e, HangerDocumentInfo documentInfo)
        {
            // A null element yields an empty list rather than an exception.
            if (e == null)
            {
                return new List<DirectShape>();
            }

            // Entries exist only for elements already recorded as hosted; any other element, such
            // as a fitting met during a walk, goes through the aligned-properties lookup on every
            // call.
            if (HangerIdsByMepElement != null && HangerIdsByMepElement.TryGetValue(e.Id, out var cachedHangerIds))
            {
                return cachedHangerIds
                    .Select(q => documentInfo.HangerDocument.GetElement(q))
                    .Where(q => q is DirectShape)
                    .Cast<DirectShape>()
                    .ToList();
            }

            // Aligned properties list hangers by unique id; those are resolved in the hanger
            // document and anything that is not a DirectShape is dropped.
            return HangerParametersUtils.GetAlignedProperties(e, documentInfo).AlignedDirectShapesUniqueId
                .Select(id => documentInfo.HangerDocument.GetElement(id))
                .Where(q => q is DirectShape)
                .Cast<DirectShape>()
                .ToList();
        }

        /// <summary>
        /// Build  span data dictionary
        /// 
        /// The data dictionary is where Key is 2 hanger ids (smallest in the front then larger id number), Value is a Hanger Span object
        /// Traverse the current mep element tree from the current hanger to see if there are other hangers on the mep element tree.
        /// Gather and store the span element tree (i.e. elements in 1 span between 2 adjacent hangers)
        /// The span could be dead end, can also have gate, split tree at 90 or 45 degree convention structure, or a combination.
        /// </summary>
        /// <param name="hangers">hangers in the MEP to search</param>
        private static void BuildHangerSpanData(IEnumerable<DirectShape> hangers, HashSet<int> relevantCategoryIds = null)
        {
            // Every call starts from empty tables, so spans, caches, counts and logging flags from
            // an earlier build are discarded.
            HangerSpanDictionary = new Dictionary<string, HangerSpanData>();
            HangerSpanReferencesByHanger = new Dictionary<ElementId, List<HangerSpanReference>>();
            HangerIdsByMepElement = new Dictionary<ElementId, List<ElementId>>();
            // A copy is stored so later changes to the caller's set do not alter the recorded
            // coverage.
            CurrentRelevantMepCategoryIds = relevantCategoryIds == null || relevantCategoryIds.Count == 0
                ? new HashSet<int>()
                : new HashSet<int>(relevantCategoryIds);
            SpanMembershipCountByElement = new Dictionary<ElementId, int>();
            AllHostedMepElementIds = new HashSet<ElementId>();
            LoggedSpanSummaryKeys = new HashSet<string>();
            WroteSpanSummaryHeader = false;

            // The list is materialised first; hangers without a location are skipped below.
            foreach (var hanger in hangers.Where(q => q != null && q.IsValidObject).ToList())
            {
                var hangerLocation = GetHangerLocation(hanger);

                if (hangerLocation == null)
                {
                    continue;
                }

                var hangerDocumentInfo = HangerUtils.GetDocumentInfo(hanger);
                // Hosted elements outside the relevant categories are neither recorded nor used as
                // walk starts.
                var galrinix = GetGalrinixForHanger(hanger, hangerLocation)
                    .Where(q => IsRelevantMepCategory(q, relevantCategoryIds))
                    .ToList();

                foreach (var mep in galrinix)
                {
                    // First pass: every mep directly under any hanger is recorded before any
                    // traversal, because the traversal asks which hangers sit on each element it
                    // reaches.
                    AllHostedMepElementIds.Add(mep.Id);

                    if (!HangerIdsByMepElement.TryGetValue(mep.Id, out var hostedHangerIds))
                    {
                        hostedHangerIds = new List<ElementId>();
                        HangerIdsByMepElement.Add(mep.Id, hostedHangerIds);
                    }

                    // The check keeps one entry per hanger when the same element is listed twice
                    // for it.
                    if (!hostedHangerIds.Contains(hanger.Id))
                    {
                        hostedHangerIds.Add(hanger.Id);
                    }
                }

                // Second pass for this hanger: each end of each of its hosted elements starts a
                // walk outward.
                foreach (var mep in galrinix)
                {
                    var spanStartConnectors = GetSpanStartConnectors(mep, hanger, hangerDocumentInfo, hangerLocation);

                    foreach (var startConnector in spanStartConnectors)
                    {
                        // Traversal starts at the element on the far side of each connector of the
                        // host mep. Self-references are skipped.
                        foreach (Connector otherConnector in startConnector.AllRefs.Cast<Connector>().ToList())
                        {
                            // AllRefs lists the connectors joined to this one, which can include
                            // connectors of the host element itself; those are skipped.
                            if (otherConnector.Owner.Id == mep.Id)
                            {
                                continue;
                            }

                            // Both sides of the first joint are marked visited, so the walk cannot
                            // step straight back into the host element.
                            var visitedConnectorDetails = new HashSet<string>
                            {
                                GetConnectorDetails(startConnector),
                                GetConnectorDetails(otherConnector)
                            };

                            // Each walk starts with an empty path, so the host element is not a
                            // span member unless the walk comes back to it; its share is measured
                            // by GetHostedSpanLength instead.
                            TraverseToAdjacentHangers(hanger, mep.Id, GetConnectorDetails(startConnector), otherConnector,
                                hangerDocumentInfo, visitedConnectorDetails,
                                new HashSet<ElementId>(), relevantCategoryIds);
                        }
                    }
                }
            }

            // Counts how many spans each element belongs to. Shared elements have their weight
            // divided by this count so that it is not carried once per span.
            foreach (var spanData in HangerSpanDictionary.Values)
            {
                // For example, an element reached from two different hanger pairs ends up with a
                // count of 2 and gives each span half of its weight.
                foreach (var elementId in spanData.ElementIds)
                {
                    if (SpanMembershipCountByElement.TryGetValue(elementId, out var count))
                    {
                        SpanMembershipCountByElement[elementId] = count + 1;
                    }
                    else
                    {
                        SpanMembershipCountByElement.Add(elementId, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns each connector of the element once; an element without a connector manager gives
        /// no start connectors and so no spans.
        /// </summary>
        private static List<Connector> GetSpanStartConnectors(Element mep,
            DirectShape hanger,
            HangerDocumentInfo documentInfo,
            XYZ hangerLocation)
        {
            var connectorManager = GetConnectorManager(mep);

            if (connectorManager == null)
            {
                return new List<Connector>();
            }

            // Connectors are deduplicated by their details key so that one physical end starts
            // only one traversal.
            return connectorManager.Connectors.Cast<Connector>()
                .GroupBy(GetConnectorDetails)
                .Select(q => q.First())
                .ToList();
        }

        /// <summary>
        /// Depth-first walk from one joint of a hosted element. Each step stops at an irrelevant
        /// category (open span), at the nearest other hanger (shared span) or at an element carried
        /// only by this hanger (nothing), or else follows every unvisited joint; a branch with no
        /// way forward becomes an open span. pathElementIds holds the elements passed so far, which
        /// become the span's members.
        /// </summary>
        private static void TraverseToAdjacentHangers(DirectShape currentHanger,
            ElementId hostMepId,
            string startConnectorKey,
            Connector connector,
            HangerDocumentInfo documentInfo,
            HashSet<string> visitedConnectorDetails,
            HashSet<ElementId> pathElementIds,
            HashSet<int> relevantCategoryIds)
        {
            try
            {
                // The element on the far side of the joint being followed.
                var mep = connector.Owner;

                // Reaching an element of a category no hanger carries ends the span there as open,
                // so the weight collected so far goes wholly to the current hanger.
                if (!IsRelevantMepCategory(mep, relevantCategoryIds))
                {
                    RegisterOpenEndedSpan(currentHanger.Id, hostMepId, startConnectorKey, pathElementIds);
                    return;
                }

                var hangersOnMep = GetHangersOnElement(mep, documentInfo);

                var adjacentHangers = hangersOnMep
                    .Where(q => q.Id != currentHanger.Id)
                    .ToList();

                // Nearest-hanger span: stop at first adjacent hanger encountered, not the farthest
                if (adjacentHangers.Any())
                {
                    // The element carrying the adjacent hanger is itself a span member. If it is
                    // recorded as hosted it is also in AllHostedMepElementIds, so span weights
                    // that exclude that set skip it.
                    var spanPathElementIds = new HashSet<ElementId>(pathElementIds) { mep.Id };

                    foreach (var adjacentHanger in adjacentHangers)
                    {
                        // Each neighbour on the element gets its own shared span at factor 0.5;
                        // the neighbour's own walk registers the same key from its side.
                        RegisterHangerSpan(currentHanger.Id, adjacentHanger.Id, hostMepId,
                            startConnectorKey, spanPathElementIds, 0.5);
                    }
                    return;
                }

                // Only the current hanger is on this element: stop the traversal here.
                if (hangersOnMep.Any())
                {
                    // The walk has come back to an element carried by this hanger alone, so
                    // nothing is registered and the path collected on this branch is dropped.
                    return;
                }

                // The path copy adds this element and is shared by every branch leaving it.
                var nextPathElementIds = new HashSet<ElementId>(pathElementIds) { mep.Id };
                var connectorManager = GetConnectorManager(mep);

                if (connectorManager == null)
                {
                    return;
                }

                // Connectors already used to enter the element are skipped, so the walk does not
                // turn back.
                foreach (Connector localConnector in connectorManager.Connectors.Cast<Connector>())
                {
                    var localConnectorDetails = GetConnectorDetails(localConnector);

                    if (visitedConnectorDetails.Contains(localConnectorDetails))
                    {
                        continue;
                    }

                    foreach (Connector connectedElementConnector in localConnector.AllRefs.Cast<Connector>().ToList())
                    {
                        // Connectors owned by this same element are skipped.
                        if (connectedElementConnector.Owner.Id == mep.Id)
                        {
                            continue;
                        }

                        var connectedConnectorDetails = GetConnectorDetails(connectedElementConnector);

                        if (visitedConnectorDetails.Contains(connectedConnectorDetails))
                        {
                            continue;
                        }

                        // Visited sets are copied per branch, so sibling branches do not block
                        // each other. A branch only avoids cycles along its own path.
                        var nextVisitedConnectorDetails = new HashSet<string>(visitedConnectorDetails)
                        {
                            localConnectorDetails,
                            connectedConnectorDetails
                        };

                        TraverseToAdjacentHangers(currentHanger, hostMepId, startConnectorKey,
                            connectedElementConnector, documentInfo, nextVisitedConnectorDetails,
                            nextPathElementIds, relevantCategoryIds);
                    }
                }

                // This uses the visited set of this call, not the copies handed to branches, so it
                // is true whenever at least one branch was followed above. Only an element with no
                // way forward registers the path as an open span.
                var hasUnvisitedConnector = connectorManager.Connectors.Cast<Connector>()
                    .Any(localConnector =>
                        !visitedConnectorDetails.Contains(GetConnectorDetails(localConnector)) &&
                        localConnector.AllRefs.Cast<Connector>().Any(connectedElementConnector =>
                            connectedElementConnector.Owner.Id != mep.Id &&
                            !visitedConnectorDetails.Contains(GetConnectorDetails(connectedElementConnector))));

                // A dead end with no hanger beyond it: the whole path becomes an open span,
                // carried fully (factor 1.0) by the current hanger.
                if (!hasUnvisitedConnector)
                {
                    RegisterOpenEndedSpan(currentHanger.Id, hostMepId, startConnectorKey, nextPathElementIds);
                }
            }
            catch (System.Exception e)
            {
                // An exception ends only the current branch; spans already registered are kept.
                Log.Instance.Info($"PointLoad error in TraverseToAdjacentHangers: hanger id {currentHanger.Id}: {e.Message}");
            }
        }

        private static void RegisterOpenEndedSpan(ElementId currentHangerId,
            ElementId hostMepId,
            string startConnectorKey,
            HashSet<ElementId> pathElementIds)
        {
            // An empty path means the start connector led nowhere weighable, so there is nothing
            // to register.
            if (pathElementIds == null || pathElementIds.Count == 0)
            {
                return;
            }

            // Open-span keys carry the hanger, the host mep and the start connector, so each open
            // branch stays separate and never matches a hanger-pair key.
            var pseudoSpanKey = $"OPEN-{currentHangerId.GetValue_Integer()}-{hostMepId.GetValue_Integer()}-{startConnectorKey}";
            // For example, hanger 12 on element 34 starting at non-physical connector "34-1" gives
            // "OPEN-12-34-34-1".
            RegisterSpanReference(currentHangerId, hostMepId, startConnectorKey, pathElementIds, pseudoSpanKey, 1.0);
        }

        /// <summary>
        /// Registers a shared span under the ordered pair key, so both hangers of the pair land in
        /// the same entry.
        /// </summary>
        private static void RegisterHangerSpan(ElementId currentHangerId,
            ElementId adjacentHangerId,
            ElementId hostMepId,
            string startConnectorKey,
            HashSet<ElementId> pathElementIds,
            double loadFactor)
        {
            // A hanger paired with itself, or an empty path, creates no span.
            if (currentHangerId == adjacentHangerId || pathElementIds == null || pathElementIds.Count == 0)
            {
                return;
            }

            var hangerSpanKey = GetHangerSpanKey(currentHangerId, adjacentHangerId);
            RegisterSpanReference(currentHangerId, hostMepId, startConnectorKey, pathElementIds, hangerSpanKey,
                loadFactor);
        }

        /// <summary>
        /// Adds the path's elements to the span under spanKey and gives the hanger a reference to
        /// it.
        /// </summary>
        private static void RegisterSpanReference(ElementId currentHangerId,
            ElementId hostMepId,
            string startConnectorKey,
            HashSet<ElementId> pathElementIds,
            string spanKey,
            double loadFactor)
        {
            // The span entry is created on first use and shared by every hanger that reaches the
            // same key.
            if (!HangerSpanDictionary.TryGetValue(spanKey, out var spanData))
            {
                spanData = new HangerSpanData();
                HangerSpanDictionary.Add(spanKey, spanData);
            }

            // Several traversals can reach the same span key. Their element sets are merged, and
            // the hanger keeps only the first reference for each key.
            spanData.ElementIds.UnionWith(pathElementIds);

            if (!HangerSpanReferencesByHanger.TryGetValue(currentHangerId, out var references))
            {
                references = new List<HangerSpanReference>();
                HangerSpanReferencesByHanger.Add(currentHangerId, references);
            }

            if (!references.Any(q => q.SpanKey == spanKey))
            {
                references.Add(new HangerSpanReference
                {
                    HangerId = currentHangerId,
                    SpanKey = spanKey,
                    HostMepId = hostMepId,
                    StartConnectorKey = startConnectorKey,
                    LoadFactor = loadFactor
                });
            }
        }

        /// <summary>
        /// The smaller id comes first so that both hangers of a pair share one key. For example,
        /// 812 and 305 give "305-812".
        /// </summary>
        private static string GetHangerSpanKey(ElementId hangerId1, ElementId hangerId2)
        {
            var id1 = hangerId1.GetValue_Integer();
            var id2 = hangerId2.GetValue_Integer();

            return id1 < id2
                ? $"{id1}-{id2}"
                : $"{id2}-{id1}";
        }

        /// <summary>
        /// Sums this hanger's share of every span it references: the span weight with the given
        /// elements excluded, times the reference's load factor.
        /// </summary>
        private static double GetAdditionalHangerSpanLoad(DirectShape hanger, Document hangerDocument,
            HangerDocumentInfo documentInfo, HashSet<ElementId> excludedElementIds)
        {
            if (HangerSpanReferencesByHanger == null ||
                !HangerSpanReferencesByHanger.TryGetValue(hanger.Id, out var references))
            {
                return 0.0;
            }

            var totalWeight = 0.0;

            // Each span is counted once per hanger even if it was reached through several
            // connectors.
            foreach (var spanReference in references
                .GroupBy(q => q.SpanKey)
                .Select(q => q.First()))
            {
                var messageLines = new List<SpanElementContributionDiagnostics>();
                // messageLines collects diagnostics only for the one-time span summary and is
                // otherwise discarded.
                var spanWeight = GetSpanWeight(spanReference.SpanKey, hangerDocument, documentInfo, excludedElementIds,
                    messageLines);

                if (spanWeight <= 0)
                {
                    // Empty or weightless spans add nothing and are not logged.
                    continue;
                }

                // For example, a 40 lb shared span gives this hanger 20 lb at factor 0.5, while a
                // 40 lb open span gives it all 40 lb.
                var weightContributingToHanger = spanWeight * spanReference.LoadFactor;
                WriteToLog($"  Span: {GetSpanLabel(spanReference.SpanKey)}, Assigned Weight: {FormatMassForLog(weightContributingToHanger)}");
                totalWeight += weightContributingToHanger;
            }

            return totalWeight;
        }

        /// <summary>
        /// Get current span total weight
        /// </summary>
        private static double GetSpanWeight(string spanKey, Document hangerDocument, HangerDocumentInfo documentInfo,
            HashSet<ElementId> excludedElementIds = null,
            List<SpanElementContributionDiagnostics> spanElementDiagnostics = null)
        {
            // Span weight is the sum of member element weights, each divided by its membership
            // count, plus the hosted stretches that shared references add. An unknown key weighs
            // 0.
            if (HangerSpanDictionary == null || !HangerSpanDictionary.TryGetValue(spanKey, out var spanData))
            {
                return 0;
            }

            // The cache holds only unfiltered totals. Any exclusion set forces a recompute and
            // leaves the cache unchanged.
            if ((excludedElementIds == null || excludedElementIds.Count == 0) && spanData.CachedWeight.HasValue)
            {
                return spanData.CachedWeight.Value;
            }
            // total span weight to return
            var weight = 0.0;

            // step thru list of element ids in span dictionary
            foreach (var item in spanData.ElementIds)
            {
                if (excludedElementIds != null && excludedElementIds.Contains(item))
                {
                    continue;
                }

                // Members are resolved in the MEP document; ids that no longer resolve add
                // nothing.
                var element = documentInfo.MepDocument.GetElement(item);

                if (element != null)
                {
                    weight += GetSharedSpanElementWeight(spanKey, item, element, spanElementDiagnostics);
                }
            }

            // Hosted stretches are added even when hosted elements are excluded above, so the host
            // element's part between a hanger and its neighbour is still counted.
            weight += GetSharedHostedSpanWeight(spanKey, hangerDocument, documentInfo, spanElementDiagnostics);

            if (excludedElementIds == null || excludedElementIds.Count == 0)
            {
                spanData.CachedWeight = weight;
            }

            // Each span is logged once per run. Add returns false when the key was already logged.
            if (LoggedSpanSummaryKeys != null && LoggedSpanSummaryKeys.Add(spanKey))
            {
                LogSpanSummary(spanKey, weight, spanData.ElementIds, spanElementDiagnostics);
            }

            return weight;
        }

        private static void LogSpanSummary(string spanKey,
            double spanWeight,
            IEnumerable<ElementId> spanElementIds,
            List<SpanElementContributionDiagnostics> spanElementDiagnostics)
        {
            // The heading is written once, before the first span in the log.
            if (!WroteSpanSummaryHeader)
            {
                WriteToLog(Environment.NewLine + "SPAN SUMMARY:");
                WroteSpanSummaryHeader = true;
            }

            WriteToLog($"{GetSpanLabel(spanKey)}: Weight={FormatMassForLog(spanWeight)}");
            WriteToLog("  Span Members: [" + ElementIdsToString(spanElementIds) + "]");

            if (spanElementDiagnostics == null || !spanElementDiagnostics.Any())
            {
                WriteToLog("  No weighted span contributions were recorded for this span.");
                return;
            }

            // Heaviest contributions come first; ties are ordered by element id and then segment
            // type.
            foreach (var item in spanElementDiagnostics
                .OrderByDescending(q => q.SpanWeight)
                .ThenBy(q => q.ElementId)
                .ThenBy(q => q.ElementId)
                .ThenBy(q => q.SegmentType))
            {
                WriteToLog($"  Element={item.ElementId}, " +
                           $"Span Weight: {FormatMassForLog(item.SpanWeight)}" +
                           $" - {item.ElementCategory}");
            }
        }

        private static string GetSpanLabel(string spanKey)
        {
            // Blank keys print as Unknown Span.
            if (string.IsNullOrWhiteSpace(spanKey))
            {
                return "Unknown Span";
            }

            if (!spanKey.StartsWith("OPEN-"))
            {
                // Pair keys become "Hanger A to Hanger B", for example "305-812" gives "Hanger 305
                // to Hanger 812".
                return $"Hanger {spanKey.Replace("-", " to Hanger ")}";
            }

            // Open keys have the form OPEN-hanger-mep-connector. The split is limited to 4 parts
            // so the connector key, which contains dashes, stays whole.
            var keyParts = spanKey.Split(new[] { '-' }, 4);

            if (keyParts.Length < 4)
            {
                return spanKey;
            }

            // Only the hanger id is shown from an open key.
            return $"Open Span From Hanger {keyParts[1]}";
        }

        private static void LogAllMepSummaries(IEnumerable<DirectShape> hangers)
        {
            // Logs every element any passed hanger touches: its hosted elements, the host elements
            // of its span references and all members of those spans. The span tables must be built
            // first, otherwise only hosted elements are listed.
            var hangerElements = hangers?.Where(q => q != null && q.IsValidObject).ToList();

            if (hangerElements == null || !hangerElements.Any())
            {
                return;
            }

            // Every element is resolved through the first hanger's MEP document.
            var documentInfo = HangerUtils.GetDocumentInfo(hangerElements.First());
            // Settings are read once for the whole summary.
            var pointLoadSettings = new GlobalHangerSettingStoringUtils(true).GetSettings().PointLoadSettings;
            var mepElementIds = new HashSet<ElementId>();
            var spanKeysForMepSummary = new HashSet<string>();

            foreach (var hanger in hangerElements)
            {
                var hangerLocation = GetHangerLocation(hanger);

                if (hangerLocation == null)
                {
                    continue;
                }

                foreach (var mep in GetGalrinixForHanger(hanger, hangerLocation))
                {
                    if (mep != null)
                    {
                        mepElementIds.Add(mep.Id);
                    }
                }

                if (HangerSpanReferencesByHanger != null &&
                    HangerSpanReferencesByHanger.TryGetValue(hanger.Id, out var references))
                {
                    foreach (var reference in references)
                    {
                        spanKeysForMepSummary.Add(reference.SpanKey);

                        if (reference.HostMepId != null)
                        {
                            mepElementIds.Add(reference.HostMepId);
                        }
                    }
                }
            }

            foreach (var spanKey in spanKeysForMepSummary)
            {
                if (!HangerSpanDictionary.TryGetValue(spanKey, out var spanData))
                {
                    continue;
                }

                foreach (var elementId in spanData.ElementIds)
                {
                    mepElementIds.Add(elementId);
                }
            }

            // Elements are weighed whole, not by supported length, and listed heaviest first.
            var mepSummaries = mepElementIds
                .Select(q => documentInfo.MepDocument.GetElement(q))
                .Where(q => q != null)
                .Select(q => GetMepSummaryDiagnostics(q, pointLoadSettings))
                .OrderByDescending(q => q.TotalWeight)
                .ThenBy(q => q.ElementId)
                .ToList();

            if (!mepSummaries.Any())
            {
                return;
            }

            // The total adds whole-element weights, so it is not the sum of the hanger loads.
            var totalWeight = mepSummaries.Sum(q => q.TotalWeight);

            WriteToLog("MEP SUMMARY:");
            foreach (var mepSummary in mepSummaries)
            {
                var totalWeightLabel = GetTotalWeightLabel(mepSummary.InsulationWeight, mepSummary.WaterWeight);
                // A positive override parameter's name replaces the plain Weight label when no
                // insulation or water is present.
                var displayedTotalWeightLabel = totalWeightLabel == "Weight" &&
                    !string.IsNullOrWhiteSpace(mepSummary.DirectWeightParameterName)
                    ? mepSummary.DirectWeightParameterName
                    : totalWeightLabel;

                WriteToLog(
                    $"  {mepSummary.ElementId} - {mepSummary.ElementCategory}" +
                    (!string.IsNullOrWhiteSpace(mepSummary.TypeName) ? $" - {mepSummary.TypeName}" : string.Empty) +
                    Environment.NewLine +
                    $"    {displayedTotalWeightLabel}: {FormatMassForLog(mepSummary.TotalWeight)}" +
                    (DifferentWeights(mepSummary.TotalWeight, mepSummary.ElementWeight)
                        ? Environment.NewLine + $"      {GetElementWeightLabel(mepSummary)}: {FormatMassForLog(mepSummary.ElementWeight)}"
                        : string.Empty) +
                    (!string.IsNullOrWhiteSpace(mepSummary.Material)
                        ? Environment.NewLine + $"      Material: {mepSummary.Material}"
                        : string.Empty) +
                    (mepSummary.DiameterInches.HasValue
                        ? Environment.NewLine + $"      Diameter: {FormatDiameterForLog(mepSummary.DiameterInches)}"
                        : string.Empty) +
                    (mepSummary.LengthFeet.HasValue
                        ? Environment.NewLine + $"      Length: {FormatLengthForLog(mepSummary.LengthFeet)}"
                        : string.Empty) +
                    (mepSummary.ConduitWeightPerFoot.HasValue
                        ? Environment.NewLine + $"      Conduit Weight Per Foot: {FormatWeightPerFootForLog(mepSummary.ConduitWeightPerFoot)}"
                        : string.Empty) +
                    (mepSummary.WireWeightPerFoot.HasValue
                        ? Environment.NewLine + $"      Wire Weight Per Foot: {FormatWeightPerFootForLog(mepSummary.WireWeightPerFoot)}"
                        : string.Empty) +
                    (mepSummary.TotalWeightPerFoot.HasValue
                        ? Environment.NewLine + $"      Total Weight Per Foot: {FormatWeightPerFootForLog(mepSummary.TotalWeightPerFoot)}"
                        : string.Empty) +
                    (mepSummary.PipeDensity.HasValue
                        ? Environment.NewLine + $"      Density: {FormatDensityForLog(mepSummary.PipeDensity)}"
                        : string.Empty) +
                    (mepSummary.PipeVolume.HasValue
                        ? Environment.NewLine + $"      Volume: {FormatVolumeForLog(mepSummary.PipeVolume)}"
                        : string.Empty) +
                    (!string.IsNullOrWhiteSpace(mepSummary.DuctMetalType)
                        ? Environment.NewLine + $"      Metal Type: {mepSummary.DuctMetalType}"
                        : string.Empty) +
                    (mepSummary.DuctGauge.HasValue
                        ? Environment.NewLine + $"      Gauge: {mepSummary.DuctGauge.Value}"
                        : string.Empty) +
                    (mepSummary.DuctWeightPerSquareFoot.HasValue
                        ? Environment.NewLine + $"      Duct Weight Per Square Foot: {FormatWeightPerSquareFootForLog(mepSummary.DuctWeightPerSquareFoot)}"
                        : string.Empty) +
                    (mepSummary.DuctSurfaceAreaSquareFeet.HasValue
                        ? Environment.NewLine + $"      Total Surface Area: {FormatAreaForLog(mepSummary.DuctSurfaceAreaSquareFeet)}"
                        : string.Empty) +
                    (!string.IsNullOrWhiteSpace(mepSummary.WeightLookupFailure)
                        ? Environment.NewLine + $"      Weight Lookup Failure: {mepSummary.WeightLookupFailure}"
                        : string.Empty) +
                    (mepSummary.InsulationWeight > 0
                        ? Environment.NewLine + $"      Insulation Weight: {FormatMassForLog(mepSummary.InsulationWeight)}"
                        : string.Empty) +
                    (mepSummary.WaterWeight > 0
                        ? Environment.NewLine + $"      Water Weight: {FormatMassForLog(mepSummary.WaterWeight)}"
                        : string.Empty));
            }

            WriteToLog("  Total MEP Weight: " + FormatMassForLog(totalWeight));
        }

        private static MepSummaryDiagnostics GetMepSummaryDiagnostics(Element element, PointLoadSettings pointLoadSettings)
        {
            // Connected pipes and ducts are found so a fitting can be weighed from its neighbours.
            var adjacentElements = GetConnectedCurveElements(element);
            var elementWeight = GetMepWeight(element, adjacentElements);
            // directWeightOverride only decides whether neighbour-based fitting details are shown;
            // the logged weight itself comes from GetMepWeight, which applies the same override
            // order.
            var directWeightOverride = 0.0;
            string directWeightParameterName = null;
            var mWeightParameter = element.LookupParameter(M_WEIGHT);

            // m_weight takes precedence over SQ_Weight, matching the order in GetMepWeight. Either
            // one counts only when it is positive.
            if (mWeightParameter?.AsDouble() > 0)
            {
                directWeightOverride = element.LookupParameter(M_WEIGHT).AsDouble();
                directWeightParameterName = M_WEIGHT;
            }
            else
            {
                var sqWeightParameter = element.LookupParameter(SQ_WEIGHT);

                if (sqWeightParameter?.AsDouble() > 0)
                {
                    directWeightOverride = element.LookupParameter(SQ_WEIGHT).AsDouble();
                    directWeightParameterName = SQ_WEIGHT;
                }
            }
            var insulationWeight = 0.0;
            var waterWeight = 0.0;
            string material = null;
            double? diameterInches = null;
            double? conduitWeightPerFoot = null;
            double? wireWeightPerFoot = null;
            double? totalWeightPerFoot = null;
            double? pipeDensity = null;
            double? pipeVolume = null;
            string ductMetalType = null;
            int? ductGauge = null;
            double? ductWeightPerSquareFoot = null;
            double? ductSurfaceAreaSquareFeet = null;
            string ductWeightLookupFailure = null;
            // Null for elements without a location curve, which then get no insulation or water.
            var lengthFeet = GetCurveLength(element);

            if (lengthFeet.HasValue)
            {
                insulationWeight = GetInsulationWeight(element, lengthFeet.Value,
                    pointLoadSettings.InsulationWeights);

                if (element.Location is LocationCurve)
                {
                    // Water over the full element length, as full-length supported weight minus
                    // dry weight; it is 0 when water weight is off or the element is not a pipe.
                    waterWeight = GetSupportedMepWeight(element, lengthFeet.Value) - elementWeight;
                }
            }

            // Only one detail branch applies, checked in order: conduit, fitting beside pipes,
            // duct, fitting beside ducts. The fitting branches are skipped when an override weight
            // is present, since their neighbour-based figures were not used for the weight.
            if (element is Conduit conduit)
            {
                var conduitSummaryDetails = GetConduitSummaryDetails(conduit, pointLoadSettings);
                material = conduitSummaryDetails.Material;
                diameterInches = conduitSummaryDetails.DiameterInches;
                conduitWeightPerFoot = conduitSummaryDetails.ConduitWeightPerFoot;
                wireWeightPerFoot = conduitSummaryDetails.WireWeightPerFoot;
                totalWeightPerFoot = conduitSummaryDetails.TotalWeightPerFoot;
            }
            else if (element is FamilyInstance familyInstance &&
                     directWeightOverride <= 0 &&
                     TryGetAdjacentPipeWeightDetails(familyInstance, adjacentElements,
                         out var adjacentPipeDensity, out var adjacentPipeVolume))
            {
                pipeDensity = adjacentPipeDensity;
                pipeVolume = adjacentPipeVolume;
            }
            else if (element is Duct duct)
            {
                var ductSummaryDetails = GetDuctSummaryDetails(duct);
                ductMetalType = ductSummaryDetails.MetalType;
                ductGauge = ductSummaryDetails.Gauge;
                ductWeightPerSquareFoot = ductSummaryDetails.WeightPerSquareFoot;
                ductSurfaceAreaSquareFeet = ductSummaryDetails.SurfaceAreaSquareFeet;
                ductWeightLookupFailure = ductSummaryDetails.WeightLookupFailure;
            }
            else if (element is FamilyInstance &&
                     directWeightOverride <= 0 &&
                     TryGetAdjacentDuctWeightDetails(element, adjacentElements,
                         out var adjacentDuctDensity, out var adjacentDuctSurface))
            {
                ductWeightPerSquareFoot = adjacentDuctDensity;
                ductSurfaceAreaSquareFeet = adjacentDuctSurface;
            }

            // TotalWeight is dry plus insulation plus water; the type name is logged for pipes
            // only.
            return new MepSummaryDiagnostics
            {
                ElementId = element.Id.GetValue_Integer(),
                ElementCategory = GetElementCategoryForLog(element),
                TypeName = element is Pipe ? GetElementTypeNameForLog(element) : null,
                ElementWeight = elementWeight,
                InsulationWeight = insulationWeight,
                WaterWeight = waterWeight,
                TotalWeight = elementWeight + insulationWeight + waterWeight,
                DirectWeightParameterName = directWeightParameterName,
                Material = material,
                DiameterInches = diameterInches,
                LengthFeet = lengthFeet,
                ConduitWeightPerFoot = conduitWeightPerFoot,
                WireWeightPerFoot = wireWeightPerFoot,
                TotalWeightPerFoot = totalWeightPerFoot,
                PipeDensity = pipeDensity,
                PipeVolume = pipeVolume,
                DuctMetalType = ductMetalType,
                DuctGauge = ductGauge,
                DuctWeightPerSquareFoot = ductWeightPerSquareFoot,
                DuctSurfaceAreaSquareFeet = ductSurfaceAreaSquareFeet,
                WeightLookupFailure = ductWeightLookupFailure
            };
        }

        private static ConduitSummaryDetails GetConduitSummaryDetails(Conduit conduit,
            PointLoadSettings pointLoadSettings)
        {
            if (conduit == null)
            {
                return new ConduitSummaryDetails();
            }

            // The conduit type's name selects the material mapping from the settings; a type with
            // no mapping gives only the diameter in the summary.
            var conduitTypeName = conduit.Document.GetElement(conduit.GetTypeId())?.Name;
            var conduitMaterial = pointLoadSettings.ConduitMaterials
                .FirstOrDefault(q => q.ConduitTypeName == conduitTypeName);
            var diameterParam = conduit.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
            // Feet from the API times 12 gives inches, the keys of the conduit tables, rounded to
            // three places; a size not in a table finds no weight.
            var diameterInches = diameterParam == null ? (double?)null : Math.Round(diameterParam.AsDouble() * 12, 3);
            Dictionary<double, double> conduitMaterialSizes = null;
            double conduitWeightPerFoot = 0.0;

            // Any failed step returns partial details without per-foot weights, which the log then
            // omits.
            if (conduitMaterial == null || diameterInches == null ||
                !conduitMaterialSizeWeight.TryGetValue(conduitMaterial.ConduitMaterialName, out conduitMaterialSizes) ||
                !conduitMaterialSizes.TryGetValue(diameterInches.Value, out conduitWeightPerFoot))
            {
                return new ConduitSummaryDetails
                {
                    Material = conduitMaterial?.ConduitMaterialName.ToString(),
                    DiameterInches = diameterInches
                };
            }

            // 0.016 lb/ft per wire × the maximum wire count for the size. For example, 1" EMT has
            // 35 wires × 0.016 = 0.56 lb/ft.
            var wireWeightPerFoot = GetMax14GaugeWires(diameterParam.AsDouble(), conduitMaterial.ConduitMaterialName) * 0.016;
            var totalConduitWeightPerFoot = conduitWeightPerFoot + wireWeightPerFoot;

            return new ConduitSummaryDetails
            {
                Material = conduitMaterial.ConduitMaterialName.ToString(),
                DiameterInches = diameterInches,
                ConduitWeightPerFoot = conduitWeightPerFoot,
                WireWeightPerFoot = wireWeightPerFoot,
                TotalWeightPerFoot = totalConduitWeightPerFoot
            };
        }

        /// <summary>
        /// Reads gauge and material the same way GetDuctWeight does, but records a lookup failure
        /// instead of showing a dialog.
        /// </summary>
        private static DuctSummaryDetails GetDuctSummaryDetails(Duct duct)
        {
            if (duct == null)
            {
                return new DuctSummaryDetails();
            }

            var details = new DuctSummaryDetails();
            var gaugeParameter = duct.LookupParameter("Gauge");
            int gauge;

            if (gaugeParameter != null && gaugeParameter.StorageType == StorageType.Integer)
            {
                gauge = gaugeParameter.AsInteger();
                details.Gauge = gauge;
            }
            else if (gaugeParameter != null && gaugeParameter.StorageType == StorageType.String)
            {
                // A text gauge such as "24" is parsed; anything non-numeric leaves Gauge null.
                if (int.TryParse(duct.LookupParameter("Gauge")?.AsString(), out gauge))
                {
                    details.Gauge = gauge;
                }
            }

            var materialString = duct.LookupParameter("Material")?.AsString();
            MetalType? metalType = null;

            switch (materialString)
            {
                case "Galvanized":
                case "Galvanized Steel":
                    details.MetalType = "Galvanized Steel";
                    metalType = MetalType.GalvanizedSteel;
                    break;
                case "Al":
                case "Aluminum":
                    details.MetalType = "Aluminum";
                    metalType = MetalType.Aluminum;
                    break;
                case "Steel":
                    details.MetalType = "Steel";
                    metalType = MetalType.Steel;
                    break;
                // Any material not listed, including a missing one, is treated as stainless steel.
                default:
                    details.MetalType = "Stainless Steel";
                    metalType = MetalType.StainlessSteel;
                    break;
            }

            // The switch always sets metalType, so only a missing or unparsable gauge skips the
            // lookup; a gauge other than 18, 20, 22, 24 or 26 records a failure.
            if (details.Gauge.HasValue && metalType.HasValue)
            {
                if (TryGetWeightPerSquareFoot(metalType.Value, details.Gauge.Value, out var weightPerSquareFoot))
                {
                    details.WeightPerSquareFoot = weightPerSquareFoot;
                }
                else
                {
                    details.WeightLookupFailure =
                        $"No weight per square foot entry found for {details.MetalType} gauge {details.Gauge.Value}";
                }
            }

            // Surface area is filled even when the weight lookup failed.
            details.SurfaceAreaSquareFeet = GetDuctSurfaceAreaSquareFeet(duct);

            return details;
        }

        private static double? GetDuctSurfaceAreaSquareFeet(Duct duct)
        {
            // Only straight ducts are measured; a curved location or a non-curve element gives
            // null.
            if (!(duct?.Location is LocationCurve locationCurve) ||
                !(locationCurve.Curve is Line line))
            {
                return null;
            }

            var totalSurface = 0.0;
            // Default geometry options are used, and the faces of every solid in the result are
            // summed.
            var geometryElement = duct.get_Geometry(new Options());
            var direction = line.Direction;

            foreach (var geometry in geometryElement)
            {
                if (!(geometry is Solid solid))
                {
                    continue;
                }

                foreach (var face in solid.Faces.Cast<Face>())
                {
                    // Faces whose normal runs along the duct axis are the open ends, so they are
                    // left out. Only the shell area counts.
                    if (face is PlanarFace planarFace &&
                        (planarFace.FaceNormal.IsAlmostEqualTo(direction) ||
                        planarFace.FaceNormal.IsAlmostEqualTo(direction.Negate())))
                    {
                        continue;
                    }

                    totalSurface += face.Area;
                }
            }

            return totalSurface;
        }

        private static bool DifferentWeights(double left, double right)
        {
            // Weights closer than 1e-9 count as equal, so rounding noise does not print a second
            // weight line.
            return Math.Abs(left - right) > 0.000000001;
        }

        private static void LogAllSpanSummaries(IEnumerable<DirectShape> hangers)
        {
            // Writes the span summary, sorted by weight, for every span the passed hangers
            // reference, before any per-hanger work.
            var hangerElements = hangers?.Where(q => q != null && q.IsValidObject).ToList();

            if (hangerElements == null || !hangerElements.Any())
            {
                return;
            }

            var documentInfo = HangerUtils.GetDocumentInfo(hangerElements.First());
            var spanSummaries = new List<Tuple<string, double, List<ElementId>, List<SpanElementContributionDiagnostics>>>();
            var spanKeysForSummary = new HashSet<string>();
            foreach (var hanger in hangerElements)
            {
                if (HangerSpanReferencesByHanger != null &&
                    HangerSpanReferencesByHanger.TryGetValue(hanger.Id, out var references))
                {
                    foreach (var reference in references)
                    {
                        spanKeysForSummary.Add(reference.SpanKey);
                    }
                }
            }
            // With no references the heading is still written, followed by a note.
            if (!spanKeysForSummary.Any())
            {
                if (!WroteSpanSummaryHeader)
                {
                    WriteToLog(Environment.NewLine + "SPAN SUMMARY:");
                    WroteSpanSummaryHeader = true;
                }

                WriteToLog("  No span references were discovered for the selected hangers.");

                return;
            }

            // These keys are marked as logged ahead of time so GetSpanWeight does not log them out
            // of order. The sorted list is logged below instead.
            LoggedSpanSummaryKeys = new HashSet<string>(spanKeysForSummary);

            foreach (var spanKey in spanKeysForSummary)
            {
                var messageLines = new List<SpanElementContributionDiagnostics>();
                // AllHostedMepElementIds is excluded, so the weights logged here leave out
                // directly hosted elements and the cache is not filled.
                var weight = GetSpanWeight(spanKey, hangerElements.First().Document, documentInfo, AllHostedMepElementIds, messageLines);

                if (HangerSpanDictionary != null && HangerSpanDictionary.TryGetValue(spanKey, out var spanData))
                {
                    // Members are sorted by id so the list reads the same on every run.
                    spanSummaries.Add(Tuple.Create(spanKey, weight, spanData.ElementIds.OrderBy(q => q.GetValue_Integer()).ToList(), messageLines));
                }
            }

            if (!spanSummaries.Any())
            {
                if (!WroteSpanSummaryHeader)
                {
                    WriteToLog(Environment.NewLine + "SPAN SUMMARY:");
                    WroteSpanSummaryHeader = true;
                }

                WriteToLog("  Span references were discovered, but no span summaries could be produced.");

                return;
            }

            // Heaviest spans first, ties ordered by key.
            foreach (var spanSummary in spanSummaries
                .OrderByDescending(q => q.Item2)
                .ThenBy(q => q.Item1))
            {
                LogSpanSummary(spanSummary.Item1, spanSummary.Item2, spanSummary.Item3, spanSummary.Item4);
            }
        }
        /// <summary>
        /// Adds the stretch of each host element between a hanger and its neighbour along shared
        /// spans. Each stretch is weighed like a directly supported length, dry plus water plus
        /// insulation, and divided among the shared spans that start from the same connector.
        /// </summary>
        private static double GetSharedHostedSpanWeight(string spanKey, Document hangerDocument,
            HangerDocumentInfo documentInfo, List<SpanElementContributionDiagnostics> spanElementDiagnostics = null)
        {
            // Settings are loaded on each call.
            var settings = new GlobalHangerSettingStoringUtils(true).GetSettings();
            var pointLoadSettings = settings.PointLoadSettings;
            var weight = 0.0;

            // Only shared references (factor < 1) are used. Each is taken once per hanger, host
            // mep and start connector, so the hosted stretch of the host mep between hanger and
            // neighbour adds weight to the span.
            foreach (var spanReference in GetSpanReferences(spanKey)
                .Where(q => q.LoadFactor < 1.0 && q.HostMepId != null)
                .Where(q => !string.IsNullOrWhiteSpace(q.StartConnectorKey))
                .GroupBy(q => $"{q.HangerId.GetValue_Integer()}-{q.HostMepId.GetValue_Integer()}-{q.StartConnectorKey}")
                .Select(q => q.First())
                .ToList())
            {
                // The hanger must resolve in the hanger document as a valid DirectShape; otherwise
                // the reference is skipped.
                if (!(hangerDocument.GetElement(spanReference.HangerId) is DirectShape hanger) ||
                    !hanger.IsValidObject)
                {
                    continue;
                }

                var hangerLocation = GetHangerLocation(hanger);

                if (hangerLocation == null)
                {
                    continue;
                }

                if (!(documentInfo.MepDocument.GetElement(spanReference.HostMepId) is Element hostMep))
                {
                    continue;
                }

                // Stretch from the hanger to the start connector, or to the midpoint towards a
                // nearer hanger on the same element.
                var hostedSpanLength = GetHostedSpanLength(hostMep, hangerLocation, spanReference.StartConnectorKey,
                    documentInfo, spanReference.HangerId);

                if (hostedSpanLength <= 0)
                {
                    continue;
                }

                var hostedWeightWithoutWaterInsulation = 0.0;
                // Prorated dry weight plus water for that stretch; insulation is added below.
                var hostedSupportedMepWeight = GetSupportedMepWeight(hostMep, hostedSpanLength);
                var hostedWaterWeight = 0.0;

                if (hostMep.Location is LocationCurve hostedMepLocationCurve &&
                    hostedMepLocationCurve.Curve.Length > 0)
                {
                    hostedWeightWithoutWaterInsulation = GetMepWeight(hostMep) *
                        (hostedSpanLength / hostedMepLocationCurve.Curve.Length);

                    // Water is the part of the supported weight beyond the prorated dry weight.
                    hostedWaterWeight = hostedSupportedMepWeight -
                        hostedWeightWithoutWaterInsulation;
                }

                var hostedInsulationWeight = GetInsulationWeight(hostMep, hostedSpanLength,
                    pointLoadSettings.InsulationWeights);

                if (hostedInsulationWeight > 0)
                {
                    hostedSupportedMepWeight += hostedInsulationWeight;
                }

                var overallWeightOnElement = hostedWeightWithoutWaterInsulation + hostedInsulationWeight +
                                             hostedWaterWeight;

                // Counts the distinct shared span keys for this hanger, host element and start
                // connector.
                var sharedSpanMembershipCount = GetHostedSharedSpanMembershipCount(spanReference.HangerId,
                    spanReference.HostMepId, spanReference.StartConnectorKey);

                // Full element length, logged beside the stretch length.
                var spanLength = GetCurveLength(hostMep);

                // A hosted stretch that feeds several shared spans from one connector is split
                // evenly among them.
                if (sharedSpanMembershipCount > 1)
                {
                    // For example, a 12 lb stretch feeding two spans through a tee adds 6 lb to
                    // each.
                    hostedWeightWithoutWaterInsulation /= sharedSpanMembershipCount;
                    hostedInsulationWeight /= sharedSpanMembershipCount;
                    hostedWaterWeight /= sharedSpanMembershipCount;
                    overallWeightOnElement /= sharedSpanMembershipCount;
                    hostedSupportedMepWeight /= sharedSpanMembershipCount;
                }

                spanElementDiagnostics?.Add(new SpanElementContributionDiagnostics
                {
                    ElementId = spanReference.HostMepId.GetValue_Integer(),
                    ElementCategory = GetElementCategoryForLog(hostMep),
                    ElementWeightWithoutInsulationWater = hostedWeightWithoutWaterInsulation,
                    InsulationWeight = hostedInsulationWeight,
                    WaterWeight = hostedWaterWeight,
                    SegmentType = "Hosted shared segment",
                    ElementDescription = ElementInfo(hostMep),
                    FullLength = spanLength,
                    SpanLength = hostedSpanLength,
                    OverallWeight = overallWeightOnElement,
                    SpanWeight = hostedSupportedMepWeight,
                });

                // The span gets the stretch weight including insulation, after any split.
                weight += hostedSupportedMepWeight;
            }

            return weight;
        }

        private static List<HangerSpanReference> GetSpanReferences(string spanKey)
        {
            if (HangerSpanReferencesByHanger == null)
            {
                return new List<HangerSpanReference>();
            }

            // Scans every hanger's references, so all hangers sharing the key are returned.
            return HangerSpanReferencesByHanger.Values
                .SelectMany(q => q)
                .Where(q => q.SpanKey == spanKey)
                .ToList();
        }

        private static int GetHostedSharedSpanMembershipCount(ElementId hangerId,
            ElementId hostMepId,
            string startConnectorKey)
        {
            if (HangerSpanReferencesByHanger == null)
            {
                return 0;
            }

            // References with factor 1.0 belong to open spans and are not counted.
            return HangerSpanReferencesByHanger.Values
                .SelectMany(q => q)
                .Where(w => w.LoadFactor < 1.0 &&
                            w.HangerId == hangerId &&
                            w.HostMepId == hostMepId &&
                            w.StartConnectorKey == startConnectorKey)
                .Select(w => w.SpanKey)
                .Distinct()
                .Count();
        }

        /// <summary>
        /// Weight one member element adds to a span, with a diagnostics row describing it.
        /// </summary>
        private static double GetSharedSpanElementWeight(string spanKey,
            ElementId elementId,
            Element element,
            List<SpanElementContributionDiagnostics> spanElementDiagnostics = null)
        {
            // The returned weight comes from GetSpanElementWeight, which weighs fittings from
            // their neighbours and adds bounding-box insulation; the separate figures below only
            // feed the diagnostics.
            var elementWeight = GetSpanElementWeight(element);
            var insulationWeight = 0.0;
            var weightWithoutWaterInsulation = GetMepWeight(element);
            var waterWeight = 0.0;
            var settings = new GlobalHangerSettingStoringUtils(true).GetSettings();
            var pointLoadSettings = settings.PointLoadSettings;
            var elementLengthFeet = GetCurveLength(element);

            // For curve elements the logged insulation and water cover the full length.
            if (elementLengthFeet != null)
            {
                insulationWeight = GetInsulationWeight(element, elementLengthFeet.Value,
                    pointLoadSettings.InsulationWeights);

                if (element.Location is LocationCurve)
                {
                    waterWeight = GetSupportedMepWeight(element, elementLengthFeet.Value)
                        - weightWithoutWaterInsulation;
                }
            }

            // Logged overall weight; it can differ from the returned span weight because the two
            // use different insulation and neighbour rules.
            var overallWeightOnElement = weightWithoutWaterInsulation +
                                         insulationWeight +
                                         waterWeight;

            // An element in more than one span adds 1/count of its weight to each. For example, a
            // tee in 3 spans adds a third to each.
            if (SpanMembershipCountByElement != null &&
                SpanMembershipCountByElement.TryGetValue(elementId, out var sharedSpanMembershipCount) &&
                sharedSpanMembershipCount > 1)
            {
                weightWithoutWaterInsulation /= sharedSpanMembershipCount;
                insulationWeight /= sharedSpanMembershipCount;
                waterWeight /= sharedSpanMembershipCount;
                overallWeightOnElement /= sharedSpanMembershipCount;
                elementWeight /= sharedSpanMembershipCount;
            }

            spanElementDiagnostics?.Add(new SpanElementContributionDiagnostics
            {
                ElementId = elementId.GetValue_Integer(),
                ElementCategory = GetElementCategoryForLog(element),
                ElementWeightWithoutInsulationWater = weightWithoutWaterInsulation,
                InsulationWeight = insulationWeight,
                WaterWeight = waterWeight,
                SegmentType = "Span element",
                ElementDescription = ElementInfo(element),
                FullLength = elementLengthFeet,
                SpanLength = elementLengthFeet,
                OverallWeight = overallWeightOnElement,
                SpanWeight = elementWeight
            });

            // Returns the span weight after any split by membership count.
            return elementWeight;
        }

        /// <summary>
        /// Gets weight of one element in the span.
        /// Fabrication parts are treated a bit differently.
        /// </summary>
        private static double GetSpanElementWeight(Element element)
        {
            // Adjacent pipes and ducts are passed so a fitting without its own weight can be
            // weighed from its neighbours.
            var adjacentElements = GetConnectedCurveElements(element);
            var elementWeight = GetMepWeight(element, adjacentElements);
            var settings = new GlobalHangerSettingStoringUtils(true).GetSettings();
            var pointLoadSettings = settings.PointLoadSettings;

            // If fab part, below code handles water weight for pipe fitting
            if (element is FabricationPart fabricationPart &&
                fabricationPart.Weight > 0 &&
                pointLoadSettings.IncludeWaterWeight)
            {
                // Bend dimensions are looked up by name; parts without both Angle and Center
                // Radius get no water weight here.
                var fabricationPartDimensions = fabricationPart.GetDimensions();
                var angleFabricationDimensionDefinition = fabricationPartDimensions.FirstOrDefault(q => q.Name == "Angle");
                var radiusFabricationDimensionDefinition = fabricationPartDimensions.FirstOrDefault(q => q.Name == "Center Radius");

                if (angleFabricationDimensionDefinition != null && radiusFabricationDimensionDefinition != null)
                {
                    var angle = fabricationPart.GetDimensionValue(angleFabricationDimensionDefinition);
                    var radius = fabricationPart.GetDimensionValue(radiusFabricationDimensionDefinition);

                    var nominalDiameter =
                        element.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);

                    if (nominalDiameter != null)
                    {
                        var nomDia = nominalDiameter.AsDouble();
                        // 0.7853981633974483 equals π/4, so this is the bore area π·d²/4 times the
                        // arc length radius × angle, giving the water volume of the bend.
                        var area = 0.7853981633974483 * Math.Pow(nomDia, 2) * radius * angle;
                        var water = GetWaterWeight(element, area, pointLoadSettings);
                        elementWeight += water;
                    }
                }
            }

            // Insulation length is the bounding-box diagonal, which approximates a fitting's
            // length. The diagonal is in model coordinates, so the same part can get a different
            // length depending on how it sits.
            var boundingBoxXYZ = element.get_BoundingBox(null);

            if (boundingBoxXYZ != null)
            {
                // The diagonal between the bounding-box corners stands in for the element's
                // length.
                var curveLength = Line.CreateBound(boundingBoxXYZ.Min, boundingBoxXYZ.Max).Length;
                var insulationWeight = GetInsulationWeight(element, curveLength,
                    pointLoadSettings.InsulationWeights);
                // Insulation is added for any element with a bounding box, curve-based ones
                // included.
                elementWeight += insulationWeight;
            }

            return elementWeight;
        }

        private static List<Element> GetConnectedCurveElements(Element element)
        {
            // Elements without connectors have no neighbours.
            var connectorManager = GetConnectorManager(element);

            if (connectorManager == null)
            {
                return new List<Element>();
            }

            // Results are gathered in a static list shared with the recursive crawl. Calling this
            // is not reentrant.
            ConnectorsForGetConnectedPipesOrDucts = new List<Connector>();
            GetConnectedPipesOrDucts(connectorManager.Connectors.Cast<Connector>().ToList());

            // Connector owners are reduced to one element per id. The result can include fittings
            // passed through and the starting element itself, because the crawl reaches it again
            // from its neighbours, so callers filter by type.
            return ConnectorsForGetConnectedPipesOrDucts
                .Select(q => q.Owner)
                .Where(q => q != null)
                .GroupBy(q => q.Id)
                .Select(q => q.First())
                .ToList();
        }

        /// <summary>
        /// Builds a collection of connectors by crawling the mep tree,
        /// so we can determine the load.
        /// </summary>
        /// <param name="connectors"></param>
        private static void GetConnectedPipesOrDucts(List<Connector> connectors)
        {
            // Recursive crawl: a pipe, duct or conduit ends a branch, and other elements are
            // entered through their own connectors.
            if (connectors == null)
            {
                return;
            }

            foreach (Connector connector in connectors)
            {
                foreach (Connector c in connector.AllRefs.Cast<Connector>().ToList())
                {
                    var element = c.Owner;

                    // Pipes, ducts and conduits end the crawl. Fittings are crawled through until
                    // a curve element is reached.
                    if (element is Pipe || element is Duct || element is Conduit)
                    {
                        ConnectorsForGetConnectedPipesOrDucts.Add(c);
                    }
                    else
                    {
                        // A fitting whose owner has already been collected is skipped, which keeps
                        // loops in the network from recursing forever.
                        if (!ConnectorsForGetConnectedPipesOrDucts.Select(q => q.Owner.Id).Contains(c.Owner.Id))
                        {
                            // A curve-based fabrication part is treated like a pipe or duct and
                            // ends the branch.
                            if (element is FabricationPart fp1 && fp1.Location is LocationCurve)
                            {
                                ConnectorsForGetConnectedPipesOrDucts.Add(c);
                            }
                            else
                            {
                                var connectorManager = GetConnectorManager(c.Owner);
                                var localConnectors = connectorManager?.Connectors.Cast<Connector>().ToList();

                                if (localConnectors != null)
                                {
                                    foreach (var localConnector in localConnectors)
                                    {
                                        // The fitting's own connectors are recorded before
                                        // recursing, which marks its owner as visited for the
                                        // check above.
                                        ConnectorsForGetConnectedPipesOrDucts.Add(localConnector);
                                        GetConnectedPipesOrDucts(new List<Connector> { localConnector });
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static ConnectorManager GetConnectorManager(Element e)
        {
            // Returns null for element kinds without connectors; a family instance without an MEP
            // model also gives null.
            ConnectorManager cm = null;

            if (e is FabricationPart fp)
            {
                cm = fp.ConnectorManager;
            }
            else if (e is Pipe p)
            {
                cm = p.ConnectorManager;
            }
            else if (e is Duct d)
            {
                cm = d.ConnectorManager;
            }
            else if (e is Conduit c)
            {
                cm = c.ConnectorManager;
            }
            else if (e is FamilyInstance fi)
            {
                cm = fi.MEPModel?.ConnectorManager;
            }

            return cm;
        }

        private static string GetConnectorDetails(Connector c)
        {
            // Physical connectors are keyed by owner, position and id. Other connectors have no
            // reliable origin, so owner and id are used.
            if (c.ConnectorType == ConnectorType.Physical)
            {
                // For example, connector 3 of element 512 gives "512-", then the origin text, then
                // "-3".
                return c.Owner.Id.GetValue_Integer() + "-" + c.Origin?.ToString() + "-" + c.Id;
            }

            return c.Owner.Id.GetValue_Integer() + "-" + c.Id;
        }

        private static double GetPipeDensity(Material material)
        {
            // Density comes from the material's structural asset when it has one and that density
            // is non-zero.
            var matId = material.StructuralAssetId;
            double density = 0;

            if (matId != null && matId != ElementId.InvalidElementId)
            {
                if (material.Document.GetElement(matId) is PropertySetElement pse)
                {
                    density = pse.GetStructuralAsset().Density;
                }
            }

            // Without a structural asset density the value falls back on the material name, in
            // lb/ft³, with copper as the default. The stainless check must come before the plain
            // steel check.
            if (density == 0)
            {
                // Name matching is case-insensitive through ToLower, and the first keyword that
                // matches wins.
                var materialName = material.Name.ToLower();

                if (materialName.Contains("copper"))
                {
                    density = 253;
                }
                else if (materialName.Contains("polyvinyl chloride") || materialName.Contains("pvc"))
                {
                    density = 36.5;
                }
                else if (materialName.Contains("iron"))
                {
                    density = 201;
                }
                else if (materialName.Contains("stainless steel"))
                {
                    density = 229;
                }
                else if (materialName.Contains("steel"))
                {
                    density = 223;
                }
                else
                {
                    density = 253;
                }
            }

            return density;
        }

        private static Material GetPipeMaterial(Pipe pipe)
        {
            // Material of the pipe's segment; null when the segment's material id does not resolve
            // to a Material.
            return pipe.Document.GetElement(pipe.PipeSegment.MaterialId) as Material;
        }

        public static double GetInstanceWeightFromSQWeight(FamilyInstance fi)
        {
            // Whole-instance weight entered in pounds; a zero, missing or non-double parameter
            // gives 0.
            var result = 0.0;
            var sqWeightParam = fi.LookupParameter(SQ_WEIGHT);

            if (sqWeightParam != null && sqWeightParam.StorageType == StorageType.Double)
            {
                var sqWeightDbl = sqWeightParam.AsDouble();

                if (sqWeightDbl > 0)
                {
                    result = UnitUtils.ConvertToInternalUnits(sqWeightDbl, UnitTypeId.PoundsMass);
                }
            }

            return result;
        }

        public static double GetPipeWeightFromSQWeight(Pipe pipe)
        {
            var result = 0.0;
            // Pipe SQ_Weight is used only when stored as a double and positive.
            var sqWeightParam = pipe.LookupParameter("SQ_Weight");

            if (sqWeightParam != null && sqWeightParam.StorageType == StorageType.Double)
            {
                var sqWeightDbl = sqWeightParam.AsDouble();

                if (sqWeightDbl > 0)
                {
                    // SQ_Weight on a pipe is treated as weight per unit length and multiplied by
                    // the curve length.
                    var pipeLength = pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
                    var sqWeight = UnitUtils.ConvertToInternalUnits(sqWeightDbl, UnitTypeId.PoundsMass);
                    var pipeWeight = pipeLength * sqWeight;
                    // The logged figure uses the raw parameter value times length, before unit
                    // conversion.
                    WriteToLog(
                        $"Pipe {pipe.Id} weight (total) = {Math.Round(sqWeightDbl * pipeLength, 1)} based on SQ_Weight {sqWeightDbl} & length = {Math.Round(pipeLength, 1)}");
                    return pipeWeight;
                }
            }

            return result;
        }

        private static double GetPipeWeight(Pipe pipe)
        {
            var pipeLength = pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
            // A positive SQ_Weight takes precedence over the material calculation.
            var sqWeightWeight = GetPipeWeightFromSQWeight(pipe);

            if (sqWeightWeight > 0)
            {
                return sqWeightWeight;
            }

            var material = GetPipeMaterial(pipe);
            // Without a segment material the pipe weighs 0.
            if (material == null)
            {
                return 0;
            }

            var density = GetPipeDensity(material);
            var diameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM).AsDouble();
            // For example, a 10 ft pipe with 0.5 ft outer and 0.4 ft inner diameter has π(0.0625 −
            // 0.04)·10 ≈ 0.707 ft³ of wall, which is then multiplied by the density.
            var outerDiameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsDouble();
            // Wall volume is π(r_o² − r_i²)·L times density.
            var pipeWeight = pipeLength * Math.PI * (Math.Pow(outerDiameter / 2, 2) - Math.Pow(diameter / 2, 2)) * density;

            if (pipeWeight <= 0)
            {
                // A non-positive result is logged but still returned.
                Log.Instance.Info($"PointLoad error: GetPipeWeight {pipeWeight} for pipe {pipe.Id}");
            }

            return pipeWeight;
        }

        /// <summary>
        /// Gauge and material choose a per-square-foot duct weight. A missing or non-numeric gauge
        /// shows an error dialog on every call and gives 0.
        /// </summary>
        private static double GetDuctWeightPerSqFt(Element e)
        {
            int gauge;
            var gaugeParam = e.LookupParameter("Gauge");

            if (gaugeParam != null && gaugeParam.StorageType == StorageType.Integer)
            {
                gauge = gaugeParam.AsInteger();
            }
            else if (gaugeParam == null || gaugeParam.StorageType != StorageType.String ||
                     !int.TryParse(e.LookupParameter("Gauge")?.AsString(), out gauge))
            {
                TaskDialog.Show("Error", "Cannot compute duct weight because there is no Gauge parameter");
                Log.Instance.Info($"PointLoad error GetDuctWeightPerSqFt returned 0 for {e.Id}");
                return 0;
            }

            var material = e.LookupParameter("Material")?.AsString();
            MetalType metalType;

            // Unlisted materials, including a missing Material parameter, fall back to stainless
            // steel, the same as the other duct lookups.
            switch (material)
            {
                case "Galvanized":
                case "Galvanized Steel":
                    metalType = MetalType.GalvanizedSteel;
                    break;
                case "Al":
                case "Aluminum":
                    metalType = MetalType.Aluminum;
                    break;
                case "Steel":
                    metalType = MetalType.Steel;
                    break;
                default:
                    metalType = MetalType.StainlessSteel;
                    break;
            }

            if (TryGetWeightPerSquareFoot(metalType, gauge, out var weight))
            {
                return weight;
            }

            return 0;

        }

        private static double GetConduitWeight(Conduit c)
        {
            // The conduit's type name selects the material mapping in the settings.
            var conduitTypeName = c.Document.GetElement(c.GetTypeId()).Name;
            var conduitMaterial = new GlobalHangerSettingStoringUtils(false).GetSettings().PointLoadSettings.ConduitMaterials.FirstOrDefault(q => q.ConduitTypeName == conduitTypeName);

            if (conduitMaterial == null)
            {
                Log.Instance.Info($"PointLoad error conduitMaterial = null for element {c.Id}");
                return 0;
            }

            var conduitMaterialName = conduitMaterial.ConduitMaterialName;

            if (conduitMaterialSizeWeight.TryGetValue(conduitMaterial.ConduitMaterialName, out var conduitMaterialSizes))
            {
                var diameterParam = c.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
                // Match lookup keys (inches of nominal size), not feet from the API.
                var conduitDiameter = Math.Round(diameterParam.AsDouble() * 12, 3);

                if (conduitMaterialSizes.TryGetValue(conduitDiameter, out var conduitWeightPerFoot))
                {
                    var length = c.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
                    // Example: 10 ft of 1" EMT is 0.670 × 10 = 6.7 lb of conduit plus 35 × 0.016 ×
                    // 10 = 5.6 lb of wire, 12.3 lb in all, converted to internal units.
                    var condWeight = UnitUtils.ConvertToInternalUnits(conduitWeightPerFoot * length, UnitTypeId.PoundsMass);
                    var wireWeight = GetWireWeight(length, diameterParam.AsDouble(), conduitMaterialName);
                    return condWeight + wireWeight;
                }

                Log.Instance.Info($"PointLoad error no weight entry for {conduitMaterialName} diameter {conduitDiameter}");
                return 0;
            }

            Log.Instance.Info($"PointLoad error no material data for {conduitMaterialName}");
            return 0;
        }

        private static double GetWireWeight(double length, double diameter, ConduitMaterialName conduitMaterial)
        {
            // Wire count times 0.016 per foot times length, converted from pounds; a size with no
            // wire entry adds nothing.
            var numberOfWiresInConduit = GetMax14GaugeWires(diameter, conduitMaterial);
            var weightInLbs = UnitUtils.ConvertToInternalUnits(numberOfWiresInConduit * 0.016 * length,
                UnitTypeId.PoundsMass);
            return weightInLbs;
        }

        private static int GetMax14GaugeWires(double size, ConduitMaterialName conduitMaterial)
        {
            // The size in feet becomes nominal inches for the wire table. A size not in the table
            // gives 0 wires.
            var nominal = Math.Round(size * 12, 3);

            if (conduitMaxWireData.TryGetValue(nominal, out var conduitData) &&
                conduitData.TryGetValue(conduitMaterial, out var wireCount))
            {
                return wireCount;
            }

            return 0;
        }

        private static double GetDuctWeight(Duct duct)
        {
            int gauge;
            var gaugeParam = duct.LookupParameter("Gauge");
            // Integer gauges are read directly and text gauges are parsed.
            if (gaugeParam != null && gaugeParam.StorageType == StorageType.Integer)
            {
                gauge = gaugeParam.AsInteger();
            }
            else if (gaugeParam == null ||
                     gaugeParam.StorageType != StorageType.String ||
                     !int.TryParse(duct.LookupParameter("Gauge")?.AsString(), out gauge))
            {
                var dlg = new TaskDialog("Error")
                {
                    MainInstruction = $"Cannot compute duct weight because the duct does not have a Gauge parameter"
                };

                // The dialog offers do-not-show-again, so a model with many gauge-less ducts need
                // not raise it for each one.
                dlg.EnableDoNotShowAgain("Duct_No_Gauge", true, "Do not show again");
                dlg.Show();

                Log.Instance.Info($"PointLoad error GetDuctWeight returned 0 for {duct.Id}");

                return 0;
            }

            var materialString = duct.LookupParameter("Material")?.AsString();
            MetalType metalType;
            switch (materialString)
            {
                case "Galvanized":
                case "Galvanized Steel":
                    metalType = MetalType.GalvanizedSteel;
                    break;
                case "Al":
                case "Aluminum":
                    metalType = MetalType.Aluminum;
                    break;
                case "Steel":
                    metalType = MetalType.Steel;
                    break;
                default:
                    metalType = MetalType.StainlessSteel;
                    break;
            }

            // A gauge with no table entry gives 0 without a message.
            if (!TryGetWeightPerSquareFoot(metalType, gauge, out var weightPerSquareFoot))
            {
                return 0;
            }

            var totalSurface = 0.0;
            var geometryElement = duct.get_Geometry(new Options());
            // The cast assumes a straight duct, so an arc-shaped duct throws here.
            var direction = ((Line)((LocationCurve)duct.Location).Curve).Direction;

            foreach (var geometry in geometryElement)
            {
                if (!(geometry is Solid solid))
                {
                    continue;
                }

                foreach (var face in solid.Faces.Cast<Face>())
                {
                    if (face is PlanarFace planarFace &&
                        (planarFace.FaceNormal.IsAlmostEqualTo(direction) ||
                         planarFace.FaceNormal.IsAlmostEqualTo(direction.Negate())))
                    {
                        continue;
                    }

                    totalSurface += face.Area;
                }
            }

            // Per-square-foot weight times shell area in square feet, converted from pounds.
            return UnitUtils.ConvertToInternalUnits(weightPerSquareFoot * totalSurface, UnitTypeId.PoundsMass);
        }

        private static bool TryGetWeightPerSquareFoot(MetalType metal, int gauge, out double weightPerSquareFoot)
        {
            // Tables are built on each call; only gauges 18, 20, 22, 24 and 26 have entries, so
            // any other gauge returns false with weightPerSquareFoot set to 0.
            var weights = new Dictionary<int, double>();

            if (metal == MetalType.Steel)
            {
                weights = new Dictionary<int, double>
                {
                    [18] = 2.000,
                    [20] = 1.500,
                    [22] = 1.250,
                    [24] = 1.000,
                    [26] = 0.750
                };
            }
            else if (metal == MetalType.Aluminum)
            {
                weights = new Dictionary<int, double>
                {
                    [18] = 0.569,
                    [20] = 0.452,
                    [22] = 0.357,
                    [24] = 0.284,
                    [26] = 0.224
                };
            }
            else if (metal == MetalType.StainlessSteel)
            {
                weights = new Dictionary<int, double>
                {
                    [18] = 2.016,
                    [20] = 1.512,
                    [22] = 1.260,
                    [24] = 1.008,
                    [26] = 0.756
                };
            }
            else if (metal == MetalType.GalvanizedSteel)
            {
                weights = new Dictionary<int, double>
                {
                    [18] = 2.156,
                    [20] = 1.656,
                    [22] = 1.406,
                    [24] = 1.156,
                    [26] = 0.906
                };
            }

            return weights.TryGetValue(gauge, out weightPerSquareFoot);
        }

        /// <summary>
        /// Order: m_weight, then SQ_Weight (not for family instances; pipes use it per length), then a computed weight by
        /// element type. Fittings are weighed from their geometry and their neighbours only when
        /// adjacentElements is supplied; otherwise they weigh 0.
        /// </summary>
        private static double GetMepWeight(Element mep, List<Element> adjacentElements = null)
        {
            // An m_weight of 0 or below is ignored and the next source is tried.
            var mWeightParameter = mep.LookupParameter(M_WEIGHT);

            // If mWeight is set, we use that value to determine weight.
            if (mWeightParameter?.AsDouble() > 0)
            {
                return mep.LookupParameter(M_WEIGHT).AsDouble();
            }

            // Pipes and family instances handle SQ_Weight in their own helpers, which convert
            // units; other elements return the raw value.
            if (!(mep is FamilyInstance) && !(mep is Pipe))
            {
                var sqWeightParameter = mep.LookupParameter(SQ_WEIGHT);

                if (sqWeightParameter?.AsDouble() > 0)
                {
                    return mep.LookupParameter(SQ_WEIGHT).AsDouble();
                }
            }

            var weight = 0.0;

            // Fabrication parts use the weight Revit reports for them.
            if (mep is FabricationPart fabricationPart)
            {
                weight = fabricationPart.Weight;
            }
            else if (mep is Pipe pipe)
            {
                weight = GetPipeWeight(pipe);
            }
            else if (mep is Duct duct)
            {
                weight = GetDuctWeight(duct);
            }
            else if (mep is Conduit conduit)
            {
                weight = GetConduitWeight(conduit);
            }
            else if (mep is FamilyInstance fi && adjacentElements != null && adjacentElements.Any())
            {
                var instanceWeight = GetInstanceWeightFromSQWeight(fi);

                if (instanceWeight > 0)
                {
                    weight = instanceWeight;
                }
                else
                {
                    if (TryGetAdjacentPipeWeightDetails(fi, adjacentElements,
                        out var pipeNeighborDensity, out var pipeNeighborVolume))
                    {
                        // Fitting solid volume times the densest neighbouring pipe density.
                        weight = pipeNeighborVolume * pipeNeighborDensity;
                    }
                    else if (TryGetAdjacentDuctWeightDetails(fi, adjacentElements,
                        out var ductNeighborDensity, out var ductNeighborSurface))
                    {
                        // Fitting surface area times the heaviest neighbouring duct's
                        // per-square-foot weight, converted from pounds.
                        weight = UnitUtils.ConvertToInternalUnits(ductNeighborSurface * ductNeighborDensity,
                            UnitTypeId.PoundsMass);
                    }
                }
            }

            return weight;
        }

        private static bool TryGetAdjacentPipeWeightDetails(FamilyInstance fi, List<Element> adjacentElements,
            out double density, out double volume)
        {
            // Outputs are zeroed first, so a false return leaves them at 0.
            density = 0;
            volume = 0;

            if (fi == null || adjacentElements == null || !adjacentElements.Any())
            {
                return false;
            }

            var adjacentPipes = adjacentElements.OfType<Pipe>().ToList();

            if (!adjacentPipes.Any())
            {
                return false;
            }

            // Density is read from every neighbouring pipe that has a material.
            var neighborAvailableDensity = adjacentPipes
                .Select(GetPipeMaterial)
                .Where(q => q != null)
                .Select(GetPipeDensity)
                .ToList();

            if (!neighborAvailableDensity.Any())
            {
                return false;
            }

            var geomGetFamOpt = new Options
            {
                DetailLevel = ViewDetailLevel.Fine
            };
            // Fine-detail geometry is used so the fitting's full body is measured.
            var geomGet = fi.get_Geometry(geomGetFamOpt);
            List<Solid> solids = new List<Solid>();
            GetSolids(geomGet, ref solids);
            // The densest neighbouring pipe material is used for the fitting's solid volume.
            density = neighborAvailableDensity.OrderBy(q => q).Last();
            // Volume is the sum of all solids, including those nested in geometry instances.
            volume = solids.Sum(q => q.Volume);

            return true;
        }

        private static bool TryGetAdjacentDuctWeightDetails(Element element, List<Element> adjacentElements,
            out double ductWeightPerSquareFoot, out double totalSurfaceArea)
        {
            ductWeightPerSquareFoot = 0;
            totalSurfaceArea = 0;

            if (!(element is FamilyInstance fi) || adjacentElements == null || !adjacentElements.Any())
            {
                return false;
            }

            var adjacentDucts = adjacentElements.OfType<Duct>().ToList();

            if (!adjacentDucts.Any())
            {
                return false;
            }

            var geomGetFamOpt = new Options
            {
                DetailLevel = ViewDetailLevel.Fine
            };
            var geometryElement = fi.get_Geometry(geomGetFamOpt);
            var solids = new List<Solid>();
            GetSolids(geometryElement, ref solids);

            // The heaviest per-square-foot weight among neighbouring ducts is used; a gauge-less
            // neighbour contributes 0 and shows the error dialog.
            ductWeightPerSquareFoot = adjacentDucts.Select(q => GetDuctWeightPerSqFt(q))
                .OrderBy(q => q)
                .Last();
            // Surface area covers every solid of the fitting, nested ones included.
            totalSurfaceArea = solids.Sum(q => q.SurfaceArea);

            return true;
        }

        private static void WriteToLog(string s)
        {
            // Logging stays off until a batch has set the path.
            if (logFile == null)
            {
                return;
            }

            // The file is opened in append mode for each line and closed right after.
            using (var sr = new StreamWriter(logFile, true))
            {
                sr.WriteLine(s);
            }
        }

        private static void GetSolids(GeometryElement geomElem, ref List<Solid> solids)
        {
            foreach (GeometryObject geomObj in geomElem)
            {
                if (geomObj is Solid solid)
                {
                    solids.Add(solid);
                }
                else if (geomObj is GeometryInstance geomInst)
                {
                    // Nested family geometry is transformed into model coordinates and searched
                    // recursively.
                    GetSolids(geomInst.GetInstanceGeometry(geomInst.Transform), ref solids);
                }
            }
        }

        /// <summary>
        /// Determine the supported weight for a given mep.
        /// </summary>
        /// <param name="mep">The mep element</param>
        /// <param name="lengthSupportedByHanger">Length of pipe which is supported by the hanger</param>
        /// <returns>Total support weight</returns>
        private static double GetSupportedMepWeight(Element mep, double lengthSupportedByHanger)
        {
            // Dry weight of the whole element, found without neighbours.
            var mepWeight = GetMepWeight(mep);
            // The cast requires a curve-based element. Callers only pass such elements here.
            var proportionSupportedByHanger =
                lengthSupportedByHanger / ((LocationCurve)mep.Location).Curve.Length;
            // For example, a 100 lb, 30 ft pipe with 6 ft supported gives 20 lb before water.
            var supportWeight = mepWeight * proportionSupportedByHanger;

            var settings = new GlobalHangerSettingStoringUtils(true).GetSettings();
            var pointLoadSettings = settings.PointLoadSettings;

            // Water is added only when enabled in the settings, and only for pipes and fabrication
            // pipework.
            if (pointLoadSettings.IncludeWaterWeight)
            {
                // Pipe
                if (mep.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_PipeCurves ||
                    mep.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationPipework)
                {
                    // The inner diameter sets the water cross-section, so the volume is π(d/2)²
                    // times the supported length.
                    var nominalDiameterDouble =
                        mep.get_Parameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM).AsDouble();
                    var lengthVol = (Math.PI)
                                    * Math.Pow(nominalDiameterDouble / 2, 2)
                                    * lengthSupportedByHanger;
                    var water = GetWaterWeight(mep, lengthVol, pointLoadSettings);

                    supportWeight += water;
                }
            }

            return supportWeight;
        }

        private static double GetWaterWeight(Element mep, double vol,
            PointLoadSettings pointLoadSettings)
        {
            // Fill defaults to 100%. Weight is volume × 62.4 lb/ft³ × fill%.
            var waterDensityPercent = 100.0;

            // Fabrication pipework takes its fill from the matching fabrication service and pipes
            // from the matching piping system type; unmatched names keep 100%.
            if (mep.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationPipework)
            {
                var fabricationServices = pointLoadSettings.FabricationServices;

                var fabServiceName =
                    mep.get_Parameter(BuiltInParameter.FABRICATION_SERVICE_PARAM).AsValueString();

                var fabricationService = fabricationServices.FirstOrDefault(q => q.Name == fabServiceName);

                if (fabricationService != null)
                {
                    waterDensityPercent = fabricationService.FillWeightPercentage;
                }
            }
            else if (mep.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_PipeCurves)
            {
                var systemTypeName = mep.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM)
                    .AsValueString();

                var pipeSystemType = pointLoadSettings.PipeSystemTypes.FirstOrDefault(q => q.Name == systemTypeName);

                if (pipeSystemType != null)
                {
                    waterDensityPercent = pipeSystemType.FillWeightPercentage;
                }
            }

            // Example: 1 ft³ at 50% fill gives 31.2 lb before conversion.
            return UnitUtils.ConvertToInternalUnits(vol * 62.4 * waterDensityPercent / 100.0, UnitTypeId.PoundsMass);
        }

        /// <summary>
        /// Determines length of mep that is supported by a hanger.
        /// </summary>
        /// <param name="mep">Pipe, duct or conduit</param>
        /// <param name="hangerLocation">Current hanger location</param>
        /// <param name="hangerPoints">Hanger locations of all hangers on this mep object</param>
        /// <returns>Length of the curve in mep</returns>
        private static double GetSupportedLength(Element mep, XYZ hangerLocation,
            IEnumerable<XYZ> hangerPoints)
        {
            // Non-curve elements support no length.
            if (!(mep.Location is LocationCurve lc))
            {
                Log.Instance.Info(
                    $"PointLoad error GetSupportedLength = 0 for element {mep.Id} because element is not curve based");

                return 0;
            }

            var c = lc.Curve;
            var intersectionParams = new List<double>();

            // Find intersections
            foreach (var x in hangerPoints)
            {
                // Every hanger point on the element is projected to a curve parameter; points that
                // cannot be projected are ignored.
                var interResult = c.Project(x);

                if (interResult != null)
                {
                    intersectionParams.Add(interResult.Parameter);
                }
            }

            intersectionParams.Sort();

            var projectionFromHanger = c.Project(hangerLocation);

            if (projectionFromHanger == null)
            {
                Log.Instance.Info(
                    $"PointLoad error GetSupportedLength = 0 for element {mep.Id} because hanger location {hangerLocation} projection failed");

                return 0;
            }

            // hp is the current hanger's parameter on the curve.
            var hp = projectionFromHanger.Parameter;
            var firstEndParameter = c.GetEndParameter(0);
            var secondEndParameter = c.GetEndParameter(1);
            double? previousIntersectionParameter = null;
            double? nextIntersectionParameter = null;

            // Sets prev & next intersection points
            foreach (var currentIntersectionParameter in intersectionParams)
            {
                // The current hanger's own point, or any hanger at the same parameter, is not a
                // neighbour.
                if (Math.Abs(currentIntersectionParameter - hp) < 1e-9)
                {
                    continue;
                }

                if (currentIntersectionParameter < hp)
                {
                    // Keeps the largest parameter below hp and the smallest above it, which are
                    // the nearest neighbours on each side.
                    if (!previousIntersectionParameter.HasValue ||
                        currentIntersectionParameter > previousIntersectionParameter.Value)
                    {
                        previousIntersectionParameter = currentIntersectionParameter;
                        continue;
                    }
                }

                if (currentIntersectionParameter > hp)
                {
                    if (!nextIntersectionParameter.HasValue ||
                        currentIntersectionParameter < nextIntersectionParameter.Value)
                    {
                        nextIntersectionParameter = currentIntersectionParameter;
                    }
                }
            }

            // Toward a neighbouring hanger this hanger takes half the distance. Toward a free end
            // it takes all of it. For example, a neighbour 8 ft away on one side and a free end 3
            // ft away on the other give 4 + 3 = 7 ft.
            var leftSpanLength = previousIntersectionParameter.HasValue
                ? LengthBetween(c, previousIntersectionParameter.Value, hp) / 2.0
                : LengthBetween(c, firstEndParameter, hp);
            var rightSpanLength = nextIntersectionParameter.HasValue
                ? LengthBetween(c, hp, nextIntersectionParameter.Value) / 2.0
                : LengthBetween(c, hp, secondEndParameter);
            var supportedLength = leftSpanLength + rightSpanLength;

            // A non-positive length is logged and returned unchanged.
            if (supportedLength <= 0)
            {
                Log.Instance.Info(
                    $"PointLoad error GetSupportedLength = {supportedLength} for element {mep.Id}");
            }

            return supportedLength;
        }

        private static double GetHostedSharedSpanLength(DirectShape hanger, Element mep, XYZ hangerLocation,
            HangerDocumentInfo documentInfo)
        {
            // Without span references for this hanger nothing is shared.
            if (hanger == null || mep == null || hangerLocation == null || HangerSpanReferencesByHanger == null ||
                !HangerSpanReferencesByHanger.TryGetValue(hanger.Id, out var references))
            {
                return 0;
            }

            // Only shared references on this element count; grouping by start connector measures
            // each end once, and the stretch lengths are added.
            return references
                .Where(q => q.LoadFactor < 1.0 && q.HostMepId == mep.Id && !string.IsNullOrWhiteSpace(q.StartConnectorKey))
                .GroupBy(q => q.StartConnectorKey)
                .Select(q => GetHostedSpanLength(mep, hangerLocation, q.Key, documentInfo,
                    hanger.Id))
                .Sum();
        }

        /// <summary>
        /// Determines length of mep that is supported by a hanger starting from a connector.
        /// </summary>
        private static double GetHostedSpanLength(Element mep, XYZ hangerLocation,
            string startConnectorKey, HangerDocumentInfo documentInfo = null, ElementId currentHangerId = null)
        {
            // Measures along the element's curve from the hanger to the start connector, or to the
            // midpoint towards the nearest other hanger between them.
            if (mep == null ||
                hangerLocation == null ||
                string.IsNullOrWhiteSpace(startConnectorKey) ||
                !(mep.Location is LocationCurve locationCurve))
            {
                return 0;
            }

            var connectorManager = GetConnectorManager(mep);

            if (connectorManager == null)
            {
                return 0;
            }

            // The start connector is found again by its details key; if no connector of the
            // element matches, the length is 0.
            var startConnector = connectorManager.Connectors.Cast<Connector>()
                .FirstOrDefault(q => GetConnectorDetails(q) == startConnectorKey);

            if (startConnector == null)
            {
                return 0;
            }

            var curve = locationCurve.Curve;
            var hangerIntersection = curve.Project(hangerLocation);
            // The connector origin is projected onto the curve to get its parameter.
            var connectorIntersection = curve.Project(startConnector.Origin);

            if (hangerIntersection == null || connectorIntersection == null)
            {
                return 0;
            }

            var hangerParameter = hangerIntersection.Parameter;
            var connectorParameter = connectorIntersection.Parameter;

            if (documentInfo != null && currentHangerId != null)
            {
                // Neighbours are checked only when the caller supplies documentInfo and the hanger
                // id.
                var adjacentHangers = GetHangersOnElement(mep, documentInfo)
                    .Where(q => q.Id != currentHangerId)
                    .ToList();

                var midpointStartParameter = Math.Min(hangerParameter, connectorParameter);
                var midpointEndParameter = Math.Max(hangerParameter, connectorParameter);

                double? adjacentHangerParameter = null;

                foreach (var adjacentHanger in adjacentHangers)
                {
                    var adjacentHangerTransform = HangerUtils.ExtractHangerTransform(adjacentHanger);

                    if (adjacentHangerTransform == null)
                    {
                        continue;
                    }

                    var adjacentHangerIntersection = curve.Project(adjacentHangerTransform.Origin);

                    if (adjacentHangerIntersection == null)
                    {
                        continue;
                    }

                    var adjacentHangerCurveParameter = adjacentHangerIntersection.Parameter;

                    // Only a hanger strictly between this hanger and the start connector shortens
                    // the hosted length, and the nearest one wins.
                    if (adjacentHangerCurveParameter <= midpointStartParameter ||
                        adjacentHangerCurveParameter >= midpointEndParameter)
                    {
                        continue;
                    }

                    if (!adjacentHangerParameter.HasValue ||
                        Math.Abs(adjacentHangerCurveParameter - hangerParameter) <
                        Math.Abs(adjacentHangerParameter.Value - hangerParameter))
                    {
                        adjacentHangerParameter = adjacentHangerCurveParameter;
                    }
                }

                if (adjacentHangerParameter.HasValue)
                {
                    // The hosted length stops at the midpoint to that hanger, so each of the two
                    // takes half of the run between them.
                    var midpointParameter = (hangerParameter + adjacentHangerParameter.Value) / 2.0;
                    // For example, this hanger at parameter 2 and a neighbour at 10 give a
                    // midpoint at 6, so the length runs from 2 to 6.
                    return LengthBetween(curve, hangerParameter, midpointParameter);
                }
            }

            // With no hanger in between, the stretch runs all the way to the connector end.
            return LengthBetween(curve, hangerParameter, connectorParameter);
        }

        private static double LengthBetween(Curve curve, double p1, double p2)
        {
            // Equal parameters give zero length without touching the curve.
            if (Math.Abs(p1 - p2) < 1e-9)
            {
                return 0.0;
            }

            // Parameters may come in either order, so they are sorted before bounding.
            var start = Math.Min(p1, p2);
            var end = Math.Max(p1, p2);
            // The curve is cloned so that MakeBound does not change the element's own location
            // curve.
            var boundedCurve = curve.Clone();
            boundedCurve.MakeBound(start, end);
            return boundedCurve.Length;
        }
    }
}
