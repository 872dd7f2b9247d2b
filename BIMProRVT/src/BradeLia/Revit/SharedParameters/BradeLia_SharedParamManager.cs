/*
 * Loads the shared parameters in BradeLia_SharedParameters.txt into a Revit document and binds
 * each one to a set of categories chosen by its parameter group. The definitions are gathered by
 * reflection from the static properties of BradeLia_SharedParamDefinitions, and paramGroupMap
 * turns each group into its category set. LoadParameters walks the definitions group by group and
 * skips those that are feature-locked or whose group has no mapping. It passes each remaining
 * definition to the loader, then clears the loader's cache and logs either the distinct failure
 * messages or a success line. The single instance is built when the type is initialised, so the
 * Revit application must already be available at that point.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.SharedParameters;

internal class BradeLia_SharedParamManager
{
    /// <summary>
    /// Returns early and leaves ParamLoader null when there is no Revit application yet or the file
    /// fails to load; LoadFailed then reads true.
    /// </summary>
    private BradeLia_SharedParamManager()
    {
        if (RevitRunTime.UiApp?.Application == null) return;
        var loader = new SharedParameterLoader(RevitRunTime.UiApp.Application, BradeLiaSharedParam_FileLocation);
        if (loader.LoadFailed) return;
        this.ParamLoader = loader;
    }

    internal const string SharedParameterFile_Name = "BradeLia_SharedParameters";

    internal static string BradeLiaSharedParam_FileLocation { get; } = $@"{RevitRunTime.BradeLiaApp.SharedParametersFileLocation}\BradeLia_SharedParameters.txt";

    internal bool LoadFailed => ParamLoader?.LoadFailed ?? true;

    internal static BradeLia_SharedParamManager Instance => instance;
    /// <summary>
    /// Created once by the static initialiser and never rebuilt, so a failed load stays failed for
    /// as long as the process runs.
    /// </summary>
    private static readonly BradeLia_SharedParamManager instance = new BradeLia_SharedParamManager();

    /// <summary>
    /// Has no setter, so only the constructor can assign it.
    /// </summary>
    public SharedParameterLoader ParamLoader { get; }
    /// <summary>
    /// Gathers every static property on BradeLia_SharedParamDefinitions that holds a definition;
    /// properties of other types are dropped by OfType.
    /// </summary>
    private static List<BradeLia_SharedParamDefinition> BradeLia_SharedParamDefinitions { get; } =
        typeof(BradeLia_SharedParamDefinitions).GetProperties()
        .Select(x => x.GetValue(null))
            .OfType<BradeLia_SharedParamDefinition>().ToList();

    #region Param Bindings

    /// <summary>
    /// Each categoryBindings set below is the category list for one parameter group, and
    /// paramGroupMap picks the set by group.
    /// </summary>
    private static HashSet<BuiltInCategory> categoryBindings_Assembly { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_Assemblies
    };
    /// <summary>
    /// Union drops duplicates, so assemblies and duct systems appear once even if
    /// AssemblyCategories already contains them.
    /// </summary>
    private static HashSet<BuiltInCategory> categoryBindings_General { get; } =
        CategoryHelpers.AssemblyCategories.Union(new[] { BuiltInCategory.OST_Assemblies, BuiltInCategory.OST_DuctSystem }).ToHashSet();
    private static HashSet<BuiltInCategory> categoryBindings_Hangers { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_FabricationHangers
    };
    /// <summary>
    /// Assembly categories minus those in InvalidCatsForCalcs.
    /// </summary>
    private static HashSet<BuiltInCategory> categoryBindings_Scheduling { get; } = CategoryHelpers.AssemblyCategories
        .Except(CategoryHelpers.InvalidCatsForCalcs).ToHashSet();
    private static HashSet<BuiltInCategory> categoryBindings_Settings { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_ProjectInformation
    };
    private static HashSet<BuiltInCategory> categoryBindings_Electrical { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_ConduitFitting
    };
    private static HashSet<BuiltInCategory> categoryBindings_ITMData { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_FabricationPipework,
        BuiltInCategory.OST_FabricationDuctwork,
        BuiltInCategory.OST_FabricationHangers
    };
    private static HashSet<BuiltInCategory> categoryBindings_BradeLiaHangers { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_FabricationHangers,
        BuiltInCategory.OST_PipeAccessory,
        BuiltInCategory.OST_DuctAccessory,
        BuiltInCategory.OST_ConduitFitting,
        BuiltInCategory.OST_CableTrayFitting,
    };
    /// <summary>
    /// Holds both fabrication and standard MEP run categories, such as pipe, duct, conduit and
    /// cable tray.
    /// </summary>
    private static HashSet<BuiltInCategory> categoryBindings_BradeLiaHangersAlignment { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_FabricationPipework,
        BuiltInCategory.OST_FabricationDuctwork,
        BuiltInCategory.OST_FabricationContainment,
        BuiltInCategory.OST_DuctCurves,
        BuiltInCategory.OST_Conduit,
        BuiltInCategory.OST_CableTray,
        BuiltInCategory.OST_PipeCurves,
        BuiltInCategory.OST_FlexDuctCurves
    };
    /// <summary>
    /// Binds to Revit link instances rather than to model elements.
    /// </summary>
    private static HashSet<BuiltInCategory> categoryBindings_BradeLiaHangersLinkedAlignment { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_RvtLinks
    };
    private static HashSet<BuiltInCategory> categoryBindings_AnalysisResults { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_PipeAccessory,
        BuiltInCategory.OST_DuctAccessory,
        BuiltInCategory.OST_ConduitFitting
    };
    private static HashSet<BuiltInCategory> categoryBindings_FieldPoint { get; } = new HashSet<BuiltInCategory>()
    {
        BuiltInCategory.OST_GenericModel,
        BuiltInCategory.OST_Site
    };

    //Takes a paramGroup enum and maps it back to the list of acceptable categories
    private static Dictionary<BradeLiaSharedParamGroup, HashSet<BuiltInCategory>> paramGroupMap { get; } =
        new Dictionary<BradeLiaSharedParamGroup, HashSet<BuiltInCategory>>()
        {
            { BradeLiaSharedParamGroup.Assembly,         categoryBindings_Assembly},
            { BradeLiaSharedParamGroup.General,          categoryBindings_General },
            { BradeLiaSharedParamGroup.Hangers,          categoryBindings_Hangers },
            { BradeLiaSharedParamGroup.BradeLiaHangers,    categoryBindings_BradeLiaHangers },
            { BradeLiaSharedParamGroup.BradeLiaHangersAlignment, categoryBindings_BradeLiaHangersAlignment },
            { BradeLiaSharedParamGroup.AnalysisResults,        categoryBindings_AnalysisResults },
            { BradeLiaSharedParamGroup.BradeLiaHangersLinkedAlignment, categoryBindings_BradeLiaHangersLinkedAlignment},
            { BradeLiaSharedParamGroup.Scheduling, categoryBindings_Scheduling},
            { BradeLiaSharedParamGroup.Settings, categoryBindings_Settings},
            { BradeLiaSharedParamGroup.Electrical, categoryBindings_Electrical},
            { BradeLiaSharedParamGroup.ITMData, categoryBindings_ITMData},
            { BradeLiaSharedParamGroup.FieldPoint, categoryBindings_FieldPoint}
        };

    #endregion

    /// <summary>
    /// Requires LoadFailed to be false, because ParamLoader is called without a null check.
    /// </summary>
    internal void LoadParameters(Document doc)
    {
        // GroupBy keeps groups in the order they first appear in the reflected list; within each
        // group, parameters are then ordered by name. For example, definitions B(General),
        // A(Hangers), C(General) load as B, C, A.
        var paramGroups = BradeLia_SharedParamDefinitions.GroupBy(x => x.ParameterGroup);
        // The logged count includes parameters that are later skipped.
        Log.Instance.Info($"Loading BradeLia SharedParameter File:{BradeLia_SharedParamDefinitions.Count} parameters");
        var loadResults = new List<SharedParameterLoadResult>();
        foreach (var group in paramGroups)
        {
            foreach (var param in group.OrderBy(x => x.ParameterName))
            {
                // The feature lock is checked through BradeLiaFabRestClient for each parameter.
                var notLocked = !BradeLiaFabRestClient.Instance.IsFeatureLocked(param.RequiredFeatureLocks);
                // A group missing from paramGroupMap is skipped without adding a load result, so
                // it never counts as a failure.
                var hasBinding = paramGroupMap.TryGetValue(param.ParameterGroup, out var bindings);
                if (!notLocked || !hasBinding) continue;
                // Only the BradeLiaHangers group passes true for the last argument.
                var loadResult = ParamLoader.LoadParameter(doc, param, bindings!, group.Key == BradeLiaSharedParamGroup.BradeLiaHangers);
                loadResults.Add(loadResult);
                // Only parameters that were actually attempted are logged.
                Log.Instance.Info($"Loaded param:{param.ParameterName}, success: {!loadResult.LoadFailed}");
            }
        }

        // Runs after all attempts, whether or not any of them failed.
        ParamLoader.ClearCache();

        if (loadResults.Any(x => x.LoadFailed))
        {
            // Grouping by Message collapses repeated errors. Three failures with message X and one
            // with Y produce "X, Y".
            var failures = from x in loadResults
                           where x.LoadFailed
                           group x by x.Message;
            string message = $"Some parameters failed to load.\n" +
                             $"Error Message: {string.Join(", ", failures.Select(x => x.Key))}" +
                             $"\nShared Parameter File: {BradeLiaSharedParam_FileLocation}";

            // The error is only logged and the method returns without throwing, so callers are not
            // told that the load failed.
            Log.Instance.Error(message);
            return;
        }
        // Reached only when every attempted parameter loaded, including the case where all of them
        // were skipped.
        Log.Instance.Info($"Successfully Loaded parameters from BradeLia_SharedParameters.");

    }
}
