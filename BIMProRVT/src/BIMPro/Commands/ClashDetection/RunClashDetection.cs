/*
 * Toggles a dockable pane from a ribbon button: a run hides the pane when it is visible and shows
 * it otherwise. Showing is wrapped in a ResultTracker that carries an "Open Clash Detection Pane"
 * log event built from the document title and the application version number, and an info line is
 * logged with it; hiding records nothing. The command requires login, yet RunMethod returns
 * Succeeded both when the session is not authenticated and when no pane is found.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.Common.Products;
using BradeLia.UI.Extensions;
using BradeLia.Logging.Analytics;
using BradeLia.Logging;
using BradeLia.Revit.Application;

namespace BIMPro.Commands.ClashDetection
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunClashDetection : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal override bool RequireLogin => true;
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Clash\nDetection",
            ButtonID = Name,
            GroupName = "New Clash Detection",
            Order = 1,
            SmallIcon = EmbeddedResource.ClashDetection_16.IntPtr,
            LargeIcon = EmbeddedResource.ClashDetection_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ClashDetection_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ClashDetection_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        private protected override Result RunMethod()
        {
            // An unauthenticated session ends with Succeeded rather than Failed, so Revit reports
            // no error and no pane is opened.
            if (!RevitRunTime.IsAuthenticated)
                return Result.Succeeded;

            var dockableId = new DockablePaneId(new Guid("{94F00336-BE7E-4C90-BB57-C6BF278E9AD0}"));
            // The null-conditional turns a missing UIApp into a null pane, and a null pane skips
            // the toggle and falls through to Succeeded.
            var dockablePane = UIApp?.GetDockablePane(dockableId);
            if (dockablePane != null)
            {
                if (dockablePane.IsShown())
                {
                    dockablePane.Hide();
                }
                else
                {
                    // The tracker is disposed right after Show and the log line, so its event
                    // spans only the opening path and never the hide path.
                    using (new ResultTracker(
                        new LogEventHandler("Open Clash Detection Pane", Doc.Title, Doc.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, "Clash Detection"), null, false))
                    {
                        dockablePane.Show();
                        Log.Instance.Info("Open Clash detection dockable pane");
                    }
                }
            }
            return Result.Succeeded;
        }
    }
}
