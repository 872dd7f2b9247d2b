/*
 * Base class for Revit external commands. Revit's Execute call ignores its arguments and forwards
 * to the parameterless Execute. That method records the current selection, opens a ResultTracker
 * for the run, logs start, model and view, and hands the work to the subclass's ExecuteManually.
 * Afterwards it fills in the tracked status, shows an optional success pop-up and logs the end.
 * The document, view and model properties re-read RevitRunTime.UiApp on every access instead of
 * holding a reference, so they reflect whatever is active at the moment they are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using static BradeLia.Logging.Analytics.Results;
using BradeLia.Logging.Commands;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Application;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using CydeVio.Utils;
using IExternalCommand = Autodesk.Revit.UI.IExternalCommand;
using Selection = Autodesk.Revit.UI.Selection.Selection;

namespace ObroLix.HELPERS
{
    public abstract class IBradeliaCommand_Revit : IExternalCommand, IMSuiteCommand
    {
        public static List<ProductVersion> ProductVersions = null;

        internal virtual string ClassName => GetType()?.Name;

        internal virtual bool RequireLogin => true;

        internal virtual bool RequireProductAccess => true;

        private protected abstract Result RunMethod();

        /// <summary>
        /// Calls validate on every read; the answer is not cached, so each check reruns the
        /// subclass logic.
        /// </summary>
        internal bool ValidationPassed => validate();

        internal UIApplication UIApp => RevitRunTime.UiApp;
        internal UIDocument ActiveUIDoc => UIApp?.ActiveUIDocument;
        internal Document Doc => UIApp?.ActiveUIDocument?.Document;
        internal View ActiveView => UIApp?.ActiveUIDocument?.ActiveView;
        public string ModelYear => UIApp?.Application?.VersionNumber ?? "Null";
        public string ModelName => Doc?.Title ?? "Null";
        /// <summary>
        /// Runs ModelAnalyzer on each access, so repeated reads repeat the analysis.
        /// </summary>
        public ModelInfo ModelInfo => ModelAnalyzer.GetModelInfo(Doc, false);

        public NetworkInfo NetworkInfo => NetworkAnalyzer.GetNetworkInfo();

        public string ActiveViewName => ActiveView?.Name ?? "Null";

        public ICollection UserSelection { get; internal set; }

        internal virtual string ToolTipDes { get; }

        internal virtual string SettingsFolderPathOverride => null;

        /// <summary>
        /// A subclass returning null from the override falls back to the runtime-wide settings
        /// location.
        /// </summary>
        internal string SettingsFolderPath => SettingsFolderPathOverride ?? RevitRunTime.SettingsFileLocation;

        internal virtual bool HasUI { get; set; }

        public string ProductPrefix => BradeLiaProduct?.Prefix ?? BradeLiaProducts.Unknown.Prefix;
        public string Product => BradeLiaProduct?.Name ?? BradeLiaProducts.Unknown.Prefix;

        public abstract BradeLiaProduct BradeLiaProduct { get; }


        internal abstract BradeLiaButton Button { get; }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Execute();
        }

        public Result Execute()
        {
            try
            {
                // Captured before the tracker is created; with no active document the
                // null-conditional chain leaves UserSelection null rather than empty.
                this.UserSelection = ActiveUIDoc?.Selection?.GetElementIds()?.Select(x => x.GetValue_Integer())?.ToList();

                // The tracker is assigned to the property so it can be read during the run, and
                // disposed on leaving the block, including on early return or exception.
                using (ResultTracker = new ResultTracker(this))
                {
                    Log.Instance.Info($"{ClassName} start");
                    Log.Instance.Info($"RevitModel: {ModelName}");
                    Log.Instance.Info($"View: {ActiveView?.Id?.ToString() ?? "Null"}");

                    var result = ExecuteManually();

                    // If an error has occured within the plugin result will be failed
                    if (ResultTracker.Results.ResultStatus == Status.None)
                    {
                        // Only a status still at None is overwritten, so a status recorded during
                        // ExecuteManually wins over the Revit result.
                        ResultTracker.Results.ResultStatus = GetStatus(result);
                    }

                    displayResultsPopUP(result);

                    Log.Instance.Info($"{ClassName} end");

                    return result;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from disposing the tracker, is logged and reported
                // to Revit as Failed instead of propagating.
                Log.Instance.Info($"{ClassName} end");
                Log.Instance.Error(e);
                return Result.Failed;
            }
        }
        internal virtual bool ShowResultsPopUp { get; set; } = false;
        internal virtual string ResultsPopUpMessage { get; set; } = null;
        internal virtual double ResultsPopUpDisplayDuration { get; set; } = 1;
        /// <summary>
        /// Shows only when ShowResultsPopUp is set and the run succeeded; a null or whitespace
        /// message becomes "Success!", and the duration defaults to 1.
        /// </summary>
        private void displayResultsPopUP(Result result)
        {
            if (ShowResultsPopUp && result == Result.Succeeded)
            {
                DialogUtils.DisplayNotificationPopUp(string.IsNullOrWhiteSpace(ResultsPopUpMessage) ? "Success!" : ResultsPopUpMessage, ResultsPopUpDisplayDuration);
            }
        }

        /// <summary>
        /// Maps the Revit result one-to-one; any value outside the three cases stays None.
        /// </summary>
        internal Status GetStatus(Result result)
        {
            var status = Status.None;
            switch (result)
            {
                case Result.Cancelled:
                    status = Status.Cancelled;
                    break;
                case Result.Failed:
                    status = Status.Failed;
                    break;
                case Result.Succeeded:
                    status = Status.Succeeded;
                    break;
            }

            return status;
        }

        public abstract string SubGroup { get; }

        /// <summary>
        /// Takes the last namespace segment not starting with "Command", removes underscores, then
        /// title-cases it; "ObroLix.Hanger_Tools.CommandPlace" uses "HangerTools".
        /// </summary>
        internal string GetSubGroup() => GetType().Namespace.Split('.')?.LastOrDefault(x => !x.StartsWith("Command"))?.Replace("_", string.Empty)?.CamelCaseToTitleCase() ?? GetType().Namespace ?? "";

        /// <summary>
        /// Replace removes every occurrence, not just a prefix: "RunHanger_Place_HW" becomes
        /// "Hanger_Place_HW", then "Hanger_Place", then "HangerPlace" before title-casing.
        /// </summary>
        internal string GetCommand() => ClassName.Replace("Run", string.Empty).Replace("_HW", string.Empty).Replace("_", string.Empty).CamelCaseToTitleCase() ?? "";

        public abstract string Name { get; }

        internal ResultTracker ResultTracker { get; private set; }

        private protected abstract bool validate();

        internal abstract Result ExecuteManually();
    }
}
