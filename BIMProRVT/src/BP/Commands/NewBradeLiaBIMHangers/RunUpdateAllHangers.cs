/*
 * Toggles the Hanger Health Check dockable pane from a ribbon button. RunMethod builds the pane id
 * from a constant GUID string, asks the UI application for that pane, and hides it if shown or
 * shows it otherwise. The button's icons come from CompatibilityManager.GetHangerIcon for the
 * current document. Both the refresh delegate and theme changes call
 * CompatibilityManager.UpdateRibbonIcons.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using DirectShapeControl.Compatibility;
using DirectShapeControl.Static;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using System;
using DirectShapeControl.Utils.Cache;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunUpdateAllHangers : IBIMProCommand
    {
        internal static string ToolTipDes = "Show/Hide Hanger Health Check window.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// Each of the four icons is fetched with large/small and dark/light flags plus Doc. This
        /// makes the icon choice depend on the document that is current when Button is read.
        /// </summary>
        internal override BradeLiaButton Button => new UpdateAllHangersBradeLiaButton
        {
            ButtonName = "Hanger\nHealth Check",
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 3,

            SmallIcon = CompatibilityManager.GetHangerIcon(false, false, Doc),
            LargeIcon = CompatibilityManager.GetHangerIcon(true, false, Doc),

            SmallDarkIcon = CompatibilityManager.GetHangerIcon(false, true, Doc),
            LargeDarkIcon = CompatibilityManager.GetHangerIcon(true, true, Doc),

            ToolTip = ToolTipDes,
            RefreshButton = () =>
            {
                // Refresh re-evaluates the icons through CompatibilityManager for the current Doc.
                CompatibilityManager.UpdateRibbonIcons(Doc);
            }
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // This will be our getting direct reference to the OOTB Dockable Pane with the ID.
            var dockablePaneId = new DockablePaneId(new Guid(Constants.UI.DOCKABLE_HEALTH_CHECK_ID));
            // The null-conditional call means that when UIApp is null, dockablePane is null too.
            // The command then still returns Succeeded without showing anything.
            DockablePane dockablePane = UIApp?.GetDockablePane(dockablePaneId);

            if (dockablePane is not null)
            {
                // Each click reverses the pane's current state: a shown pane is hidden and a
                // hidden one is shown.
                if (dockablePane.IsShown())
                    dockablePane.Hide();
                else
                    dockablePane.Show();
            }

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Stacked-button subclass whose theme handling goes through RefreshButton.
    /// </summary>
    internal class UpdateAllHangersBradeLiaButton : BradeLiaStackedButton
    {
        /// <summary>
        /// isDarkTheme is not read here; the refresh delegate picks the icons through
        /// CompatibilityManager.
        /// </summary>
        public override void UpdateTheme(bool isDarkTheme)
        {
            RefreshButton?.Invoke();
        }
    }
}
