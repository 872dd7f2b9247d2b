/*
 * Gathers a usage snapshot of a Revit document for analytics. GetModelInfo runs a series of
 * FilteredElementCollector counts over the model, reads the file size from disk, tallies anchor
 * names on direct shapes and reads spool-management settings, then packs all of it into one
 * ModelInfo. Results go into a static dictionary keyed by document path plus the
 * project-information UniqueId, so repeated calls for the same model return the same object until
 * forceRefresh is passed. The private helpers are only reached through GetModelInfo, which wraps
 * the whole run in one try/catch, so any failure returns null and adds nothing to the cache.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BradeLia.Revit.Application
{
    /// <summary>
    /// Stateless apart from the static cache; every member is static and operates on the Document
    /// passed in.
    /// </summary>
    internal class ModelAnalyzer
    {
        //Values are shared across all document in a session
        private static Dictionary<string, ModelInfo> ModelInfoCache = new Dictionary<string, ModelInfo>();

        /// <summary>
        /// Returns null for a null document or on any exception. A successful result is cached and
        /// is returned by later calls with the same key, even if the model has changed since.
        /// </summary>
        internal static ModelInfo GetModelInfo(Document doc, bool forceRefresh = false)
        {
            try
            {
                if (doc == null)
                {
                    Log.Instance.Warn("Failed to get ModelInfo, Document is null");
                    return null;
                }
                // An unsaved document has an empty PathName, so its key is just the UniqueId. If
                // ProjectInformation is null, the key is the path alone.
                string cacheKey = doc.PathName + doc.ProjectInformation?.UniqueId;
                // With forceRefresh the lookup is skipped, but the fresh result still overwrites
                // the existing entry further down.
                if (!forceRefresh && ModelInfoCache.ContainsKey(cacheKey))
                {
                    return ModelInfoCache[cacheKey];
                }


                var familySymbols = new FilteredElementCollector(doc)
                    .OfClass(typeof(FamilySymbol))
                    .OfType<FamilySymbol>()
                    .ToList();
                // For each family type whose family name is in the helper list, a
                // FamilyInstanceFilter counts the placed instances of that type, and the per-type
                // counts are summed. Two matching types with 3 and 4 instances give 7.
                int bradeLiaFamilyCount = familySymbols.Where(x => BradeLia.Common.Constants.BIMProFamilies.HelperFamilies.Contains(x?.FamilyName))
                    .Select(x => new FamilyInstanceFilter(doc, x.Id))
                    .Sum(filter => new FilteredElementCollector(doc).WherePasses(filter).GetElementCount());

                var fabConfig = FabricationConfiguration.GetFabricationConfiguration(doc);
                var services = fabConfig?.GetAllLoadedServices();
                // A -1 marks a document with no fabrication configuration, which keeps it distinct
                // from a configuration that has zero services or palettes.
                int fabConfigButtonCount = services?.Sum(x => x.PaletteCount) ?? -1;
                int fabConfigServiceCount = services?.Count ?? -1;


                int fabParts = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_FabricationHangers)
                    .GetElementCount();

                var genericAnnotations = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_GenericModel)
                    .OfType<FamilyInstance>()
                    .ToList();
                // Both counts reuse the generic-model instance list collected above and match on
                // the type's family name; an instance without a symbol has a null name and matches
                // neither list.
                int hangerWorksHangerCount = genericAnnotations.Count(x => BradeLia.Common.Constants.HWLegacyFamilies.HangerFamilies.Contains(x.Symbol?.FamilyName));
                int hangerWorksSeismicCount = genericAnnotations.Count(x => BradeLia.Common.Constants.HWLegacyFamilies.SeismicFamilies.Contains(x.Symbol?.FamilyName));

                // Revit's internal length unit is the foot, so 5280, 26400 and 52800 are 1, 5 and
                // 10 miles as half-widths of a cube around the origin.
                int spaceJunk_01Mile = getSpaceJunkCount(doc, 5280d);
                int spaceJunk_05Mile = getSpaceJunkCount(doc, 26400d);
                int spaceJunk_10Mile = getSpaceJunkCount(doc, 52800d);

                int families = new FilteredElementCollector(doc)
                    .OfClass(typeof(FamilyInstance))
                    .GetElementCount();

                new FilteredElementCollector(doc)
                    .OfClass(typeof(Family))
                    .OfType<Family>()
                    .Where(x => x?.IsInPlace == true)
                    .Count();

                int fabPartElements = new FilteredElementCollector(doc)
                    .OfClass(typeof(FabricationPart))
                    .GetElementCount();

                int curveElements = new FilteredElementCollector(doc)
                    .OfClass(typeof(CurveElement))
                    .GetElementCount();

                int views = new FilteredElementCollector(doc)
                    .OfClass(typeof(View))
                    .GetElementCount();

                // Either megabytes rounded to two decimals, or -1 when the file cannot be found on
                // disk.
                float modelSize_MB = getRevitFileSize(doc);

                int spoolCount = new FilteredElementCollector(doc)
                    .OfClass(typeof(AssemblyInstance))
                    .GetElementCount();

                // Repeats the generic-model query and keeps only instances of one literal family
                // name, compared case-sensitively.
                var fieldPoints = new FilteredElementCollector(doc)
                    .OfCategory(BuiltInCategory.OST_GenericModel)
                    .OfType<FamilyInstance>()
                    .Where(x => "FabPro_FieldPoint".Equals(x.GetFamilyName()))
                    .ToList();


                var catalog = getCatalogProductInfo(doc);
                var manageInfo = getManageSpoolsInfo(doc);

                var info = new ModelInfo()
                {
                    Spools = spoolCount,
                    FabConfigButtons = fabConfigButtonCount,
                    FabConfigServices = fabConfigServiceCount,
                    FamilyTypes = familySymbols.Count,
                    FileSize_MB = modelSize_MB,
                    IsCloudModel = doc.IsModelInCloud,
                    IsWorkshared = doc.IsWorkshared,
                    ModelName = doc.Title,
                    ModelYear = doc.Application.VersionNumber,
                    RevitVersionBuild = doc.Application.VersionBuild,
                    PlacedFabParts = fabPartElements,
                    PlacedFamilies = families,
                    BradeLiaSupportFamilies = bradeLiaFamilyCount,
                    CurveElements = curveElements,
                    Views = views,
                    SpaceJunk_01_Mile = spaceJunk_01Mile,
                    SpaceJunk_05_Mile = spaceJunk_05Mile,
                    SpaceJunk_10_Mile = spaceJunk_10Mile,
                    FabHangers = fabParts,
                    GenericFamilies = genericAnnotations.Count,
                    HangerWorksHangers = hangerWorksHangerCount,
                    HangerWorksSeismics = hangerWorksSeismicCount,
                    ProjectInfo = getProjectInfo(doc),
                    FieldPoints = fieldPoints.Count,
                    ManageSpoolInfo = manageInfo,
                    Anchors = catalog
                };
                // Stored only after every count has succeeded, so a partial result never reaches
                // the cache.
                ModelInfoCache[cacheKey] = info;
                return info;
            }
            catch (Exception e)
            {
                // Any Revit API or settings failure ends up here, and the caller gets null rather
                // than an exception.
                Log.Instance.Warn(e, "Failed to get ModelInfo");
                return null;
            }
        }

        /// <summary>
        /// Reads ProjectInformation without a null check; if it is absent, the exception is caught
        /// by GetModelInfo.
        /// </summary>
        private static ModelProjectInfo getProjectInfo(Document doc)
        {
            return new ModelProjectInfo()
            {
                Name = doc.ProjectInformation.Name,
                Number = doc.ProjectInformation.Number,
                Status = doc.ProjectInformation.Status,
                IssueDate = doc.ProjectInformation.IssueDate,
                ClientName = doc.ProjectInformation.ClientName,
                OrganizationName = doc.ProjectInformation.OrganizationName,
                OrganizationDescription = doc.ProjectInformation.OrganizationDescription,
                BuildingName = doc.ProjectInformation.BuildingName,
                Address = doc.ProjectInformation.Address
            };
        }

        /// <summary>
        /// Counts family instances that lie entirely outside a cube of the given half-width around
        /// the origin but still touch the fixed 100-mile cube.
        /// </summary>
        private static int getSpaceJunkCount(Document doc, double distance)
        {
            // The true flag inverts the filter, so this keeps elements whose bounding box does not
            // intersect the ±distance cube.
            var boundingBoxMax = new BoundingBoxIntersectsFilter(
                        new Outline(
                        new XYZ(-1 * distance, -1 * distance, -1 * distance),
                        new XYZ(distance, distance, distance)), true);

            // 528000 feet is 100 miles; this non-inverted filter keeps only elements whose
            // bounding box reaches into that cube.
            var boundingBoxMin = new BoundingBoxIntersectsFilter(
                        new Outline(
                        new XYZ(-528000d, -528000d, -528000d),
                        new XYZ(528000d, 528000d, 528000d)), false);

            // Combining both filters gives a shell between the two cubes. With distance 5280, an
            // instance 3 miles out is counted, while one 0.5 miles out is not.
            return new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .WherePasses(
                new LogicalAndFilter(boundingBoxMax, boundingBoxMin))
                .GetElementCount();
        }

        /// <summary>
        /// Returns -1 for a document without a path or when neither candidate file exists.
        /// </summary>
        private static float getRevitFileSize(Document doc)
        {
            if (string.IsNullOrEmpty(doc?.PathName))
            {
                Log.Instance.Warn("Failed to get .rvt file size. doc.PathName=\"" + doc?.PathName + "\"");
                return -1;
            }
            // First tries the document's own path, then the same path with "_detached" removed,
            // which covers a detached copy whose source file is still present.
            FileInfo fi = File.Exists(doc.PathName) ?
                new FileInfo(doc.PathName) : File.Exists(doc.PathName.Replace("_detached", "")) ?
                new FileInfo(doc.PathName.Replace("_detached", "")) :
                null;

           
            if (fi != null)
            {
                // Bytes divided by 1024 twice, then rounded: 5,767,168 bytes becomes 5.5.
                return (float)Math.Round(fi.Length / 1024.00f / 1024.00f, 2);
                  
            }
            return -1;
        }


        /// <summary>
        /// Tallies the three anchor-name parameters across every DirectShape, producing the
        /// distinct names with how often each occurs.
        /// </summary>
        private static CatalogProductInfo getCatalogProductInfo(Document doc)
        {
            List<string> t = new List<string>();

            var directShapes = new FilteredElementCollector(doc)
                    .OfClass(typeof(DirectShape))
                    .ToElements()
                    .ToList();



            // Shapes without a given parameter contribute null here, and those nulls are dropped
            // during the grouping below.
            t.AddRange(
                directShapes.Select(x => x.get_Parameter(PropDefs.BIMPro.m_hanger_anchor_1_name.Guid)?.AsString()));
            t.AddRange(
                directShapes.Select(x => x.get_Parameter(PropDefs.BIMPro.m_hanger_anchor_2_name.Guid)?.AsString()));
            t.AddRange(
                directShapes.Select(x => x.get_Parameter(PropDefs.BIMPro.m_hanger_anchor_3_name.Guid)?.AsString()));

            // Grouping uses ordinal string equality. Shape one with anchors "A" and "B" plus shape
            // two with anchor "A" yield ("A", 2) and ("B", 1).
            var i = t.Where(x => !string.IsNullOrEmpty(x))
                .GroupBy(x => x)
                .Select(x => Tuple.Create(x.Key, x.Count()));



            // The sequence is handed over unevaluated; it is enumerated when CatalogProductInfo
            // reads it.
            return new CatalogProductInfo(i);//pass strings and counts here
        }

        /// <summary>
        /// Combines three settings sources into one set of flags: spool sheet settings from the
        /// model or user, upload settings looked up by the document path, and column visibility
        /// from the settings XML file.
        /// </summary>
        private static ManageSpoolsInfo getManageSpoolsInfo(Document documenet)
        {
            // Any failure in these three loads propagates to the catch in GetModelInfo.
            var viewSettings = ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(documenet);
            // Settings are keyed by PathName, so an unsaved document looks them up with an empty
            // path.
            ObroLix.ProjectManagement.UploadDrawingsSettings uploadSettings = new ObroLix.ProjectManagement.UploadDrawingsSettings().GetSettings(documenet.PathName);
            // Column settings are read from the runtime settings file location rather than from
            // the document, so they are the same for every model.
            Spooling.ColumnFilterSettings columnFilterSettings = new XMLSettings.SettingsXML<Spooling.ColumnFilterSettings>(RevitRunTime.SettingsFileLocation, string.Empty, null, true);

            // AssignPackage reports only whether a package object exists. Each DimensionSettings
            // flag is true when at least one rule of that dimension kind is selected, and
            // OtherTabSettings is true when any extra schedule definition is assigned.
            return new ManageSpoolsInfo()
            {
                UploadSettings_FamilySubComponents = uploadSettings.UploadFamilyInstanceSubComponents,
                UploadSettings_FabricationPartAncillaries = uploadSettings.UploadFabricationAncillaries,
                UploadSettings_HangerCuts = uploadSettings.UploadHangerCuts,
                AssignPackage = !(uploadSettings.Package is null),

                ColumnFilterSetting_IsSpoolTemplateColumnVisible = columnFilterSettings.IsSpoolTemplateColumnVisible,
                ColumnFilterSetting_IsAreaColumnVisible = columnFilterSettings.IsAreaColumnVisible,
                ColumnFilterSetting_IsHasSheetColumnVisible = columnFilterSettings.IsHasSheetColumnVisible,
                ColumnFilterSetting_IsHasPdfColumnVisible = columnFilterSettings.IsHasPdfColumnVisible,
                ColumnFilterSetting_IsPdfPathColumnVisible = columnFilterSettings.IsPdfPathColumnVisible,
                ColumnFilterSetting_IsMAJPathColumnVisible = columnFilterSettings.IsMAJPathColumnVisible,
                ColumnFilterSetting_IsPrintSettingsColumnVisible = columnFilterSettings.IsPrintSettingsColumnVisible,
                ColumnFilterSetting_IsUploadedDateTimeColumnVisible = columnFilterSettings.IsUploadedDateTimeColumnVisible,
                ColumnFilterSetting_IsServerStatusColumnVisible = columnFilterSettings.IsServerStatusColumnVisible,
                ColumnFilterSetting_IsWorkFlowColumnVisible = columnFilterSettings.IsWorkFlowColumnVisible,
                ColumnFilterSetting_IsPercentCompleteColumnVisible = columnFilterSettings.IsPercentCompleteColumnVisible,
                ColumnFilterSetting_IsDueDateColumnVisible = columnFilterSettings.IsDueDateColumnVisible,
                ColumnFilterSetting_IsFabCompletedOnColumnVisible = columnFilterSettings.IsFabCompletedOnColumnVisible,
                ColumnFilterSetting_IsFpBudgetColumnVisible = columnFilterSettings.IsFpBudgetColumnVisible,
                ColumnFilterSetting_IsHoursLeftColumnVisible = columnFilterSettings.IsHoursLeftColumnVisible,
                ColumnFilterSetting_IsEstimatedHoursColumnVisible = columnFilterSettings.IsEstimatedHoursColumnVisible,
                ColumnFilterSetting_IsWorkItemsColumnVisible = columnFilterSettings.IsWorkItemsColumnVisible,


                Titleblock_CustomTitleblock = viewSettings.UseCustomTitleblock,
                Titleblock_PickAreaActive = viewSettings.UseCustomTitleblock && (viewSettings.TitleblockMinX != null || viewSettings.TitleblockMinX != null || viewSettings.TitleblockMinX != null),

                ViewCount_Isomentric = viewSettings.IsometricViewSettings.Count(),
                ViewCount_Plan = viewSettings.PlanViewSettings.Count(),
                ViewCount_Elevation = viewSettings.ElevationViewSettings.Count(),
                DimensionSettings_Angle = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => (x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.Angles && x.IsSelected == true)),
                DimensionSettings_Rotation = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => (x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.Rotations && x.IsSelected == true)),
                DimensionSettings_Hangers = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => (x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.Hangers && x.IsSelected == true)),
                DimensionSettings_OverallRuns = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.OverallRuns && x.IsSelected),
                DimensionSettings_OveralEdgeToEdge = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x =>x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.OverallEdgeToEdge && x.IsSelected),
                DimensionSettings_RollingOffsets = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.RollingOffsets && x.IsSelected),
                DimensionSettings_Straights = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => (x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.Straights && x.IsSelected == true)),
                DimensionSettings_PipeOlets = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => (x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.OLets && x.IsSelected == true)),
                DimensionSettings_DuctOffSets = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => (x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.Offsets && x.IsSelected == true)),
                DimensionSettings_DuctTaps = viewSettings.Beta_DimensionSettings.DimensionRules.Any(x => (x.BradeLiaDimension == Dimensions.Common.Enumerations.BradeLiaDimensions.Taps && x.IsSelected == true)),

                SpoolSheetSettings_ShowBOM = viewSettings.ShowBom,
                SpoolSheetSettings_ShowCutList = viewSettings.ShowCutList,
                SpoolSheetSettings_ShowJointTreacking = viewSettings.ShowJointTracking,
                SpoolSheetSettings_OtherTabSettings = viewSettings.OtherTabSettings.OtherScheduleDefinitions.Any(x => x.IsAssigned == true),
                SpoolSheetSettings_ConduitScheduleSettings = hasConduitScheduleSettings(viewSettings.ConduitScheduleSettings)
            };
        }

        /// <summary>
        /// True when at least one of the six conduit bend schedules is set to be placed on the
        /// sheet.
        /// </summary>
        private static bool hasConduitScheduleSettings(ViewFrames.Schedules.ConduitScheduleSettings _settings)
        {
            return _settings.Angled.PlaceOnSheet || _settings.FourPointSaddle.PlaceOnSheet || _settings.Kick90.PlaceOnSheet || _settings.Offset.PlaceOnSheet || _settings.Stub90.PlaceOnSheet || _settings.ThreePointSaddle.PlaceOnSheet;
        }
    }
}
