/*
 * Shows or hides the hanger health-check dockable pane from a ribbon button whose icons come from
 * CompatibilityManager for the current document. RunMethod looks up the pane by the GUID in
 * Constants.UI and flips its visibility. The button's refresh delegate and its theme override both
 * rerun CompatibilityManager.UpdateRibbonIcons for Doc.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeControl.Compatibility;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media;
using Image = System.Drawing.Image;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunUpdateAllHangers : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Show/Hide Hanger Health Check window.";
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLiaButton Button
        {
            get
            {
                // Doc is read each time this getter runs, so the icons reflect the document at
                // that moment; the two boolean arguments match the large or small and light or
                // dark slot each call fills.
                return new UpdateAllHangersBradeLiaButton
                {
                    ButtonName = "Hanger\nHealth Check",
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 3,
                    // Icons light
                    SmallIcon = CompatibilityManager.GetHangerIcon(false, false, Doc),
                    LargeIcon = CompatibilityManager.GetHangerIcon(true, false, Doc),
                    SmallDarkIcon = CompatibilityManager.GetHangerIcon(false, true, Doc),
                    LargeDarkIcon = CompatibilityManager.GetHangerIcon(true, true, Doc),
                    ToolTip = ToolTipDes,
                    RefreshButton = () =>
                    {
                        CompatibilityManager.UpdateRibbonIcons(Doc);
                    }


                };
            }
        }
        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            var dockableHealthPaneId = new DockablePaneId(new Guid(Constants.UI.DOCKABLE_HEALTH_CHECK_ID));
            // If UIApp is null the pane stays null, nothing is toggled, and the command still
            // returns Succeeded.
            var healthPane = UIApp?.GetDockablePane(dockableHealthPaneId);

            if (healthPane != null)
            {
                // A shown pane is hidden and a hidden pane is shown, so each run reverses the
                // previous one.
                if (healthPane.IsShown())
                    healthPane.Hide();
                else
                    healthPane.Show();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }

    internal class UpdateAllHangersBradeLiaButton : BradeLiaStackedButton
    {
        /// <summary>
        /// isDarkTheme is not used; theme changes simply rerun the refresh delegate.
        /// </summary>
        public override void UpdateTheme(bool isDarkTheme)
        {
            RefreshButton?.Invoke();
        }
    }
}
