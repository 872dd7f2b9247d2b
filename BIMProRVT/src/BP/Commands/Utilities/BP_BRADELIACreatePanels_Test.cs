/*
 * Registers the Model Maintenance ribbon command and defines the button type it uses. Each of the
 * four icons is chosen by ModelMaintenanceUtils.GetIcon from the document and
 * ModelMaintenanceManager.MinimumRequiredUpdateVersion_Family. Running the command opens the
 * maintenance UI for Doc. On a theme change, the custom button type calls its RefreshButton
 * delegate, which recomputes the icons against the same document and version, rather than
 * switching between fixed images.
 */
using Autodesk.Revit.Attributes;
using ObroLix.HELPERS;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk;
using System.Windows.Interop;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.Revit.Application;
using Revit_Core.Utilities;
using Autodesk.Revit.UI.Events;
using Revit_Core.ModelMaintenance;
using Autodesk.Revit.UI;

namespace BP.Commands.Utilities
{
    //// {{AFX_COMMAND
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    //// }}AFX_COMMAND
    public class RunModelMaintenance : IBIMProCommand
    {

        #region Variables
        /// <summary>
        /// Evaluated once, when the type is first used, so the product name is fixed at that
        /// moment. A null app or product leaves the name out of the sentence.
        /// </summary>
        internal static string ToolTipDes = $"Use this command to make sure your model is up to date and ready to use with the latest installed version of {RevitRunTime.BradeLiaApp?.Product?.Name}.";
        #endregion

        #region Properties
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLiaButton Button
        {
            get
            {
                // The icon calls differ only in their two flags, and the assignments show the
                // first flag follows size and the second follows theme: Small gets (false, false)
                // and LargeDark gets (true, true).
                var node = new ModelMaintenanceBradeLiaButton()
                {
                    ButtonName = "Model\nMaintenance",
                    ButtonID = this.Name,
                    GroupName = "Utilities",
                    Order = 1.1,
                    SmallIcon = ModelMaintenanceUtils.GetIcon(false, false, Doc, ModelMaintenanceManager.MinimumRequiredUpdateVersion_Family),
                    LargeIcon = ModelMaintenanceUtils.GetIcon(true, false, Doc, ModelMaintenanceManager.MinimumRequiredUpdateVersion_Family),
                    SmallDarkIcon = ModelMaintenanceUtils.GetIcon(false, true, Doc, ModelMaintenanceManager.MinimumRequiredUpdateVersion_Family),
                    LargeDarkIcon = ModelMaintenanceUtils.GetIcon(true, true, Doc, ModelMaintenanceManager.MinimumRequiredUpdateVersion_Family),
                    ToolTip = ToolTipDes,
                    RefreshButton = () =>
                    {
                        // Uses the same Doc and minimum version as the initial icons, so a refresh
                        // applies the same rule that picked them.
                        ModelMaintenanceUtils.UpdateRibbonIcons(Doc, ModelMaintenanceManager.MinimumRequiredUpdateVersion_Family);
                    },
                };
                node.VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke();
                return node;
            }
        }

        #endregion

        #region Command methods
        private protected override Result RunMethod()
        {
            ModelMaintenanceManager.OpenModelMaintenance(Doc);
            // Reports success once OpenModelMaintenance returns, whatever the user then does in
            // that UI.
            return Result.Succeeded;
        }
        #endregion
    }

    //custom Button
    public class ModelMaintenanceBradeLiaButton : BradeLiaButton
    {
        /// <summary>
        /// The isDarkTheme argument is ignored; the theme change is handled by the RefreshButton
        /// delegate, and the ?. call does nothing when no delegate is set.
        /// </summary>
        public override void UpdateTheme(bool isDarkTheme) => RefreshButton?.Invoke();
    }

}
