/*
 * Toggles automatic group selection of hangers and keeps the ribbon icon in step with that state.
 * RunMethod flips the shared HangerSelectionUtils.IsAuto flag and sets a popup message naming the
 * new state. It clears the document's hanger selection cache when selection turns on, then asks
 * the button to refresh its icons. SelectHangersBradeLiaButton routes theme changes to the same
 * refresh.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using BradeLia.Revit.Ribbon;
namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunSelectHangers : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Toggle this button to enable automatic selection of all associated BRADELIA BIM Hangers along a run when you click on a hanger. Continue adding to your selection by clicking additional hangers. Press \"Escape\" to quickly deselect all selected hangers.";
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLiaButton Button
        {
            get
            {
                // Icons come from HangerSelectionUtils.GetIcon; its first argument is true for the
                // large slots and its second is true for the dark slots.
                return new SelectHangersBradeLiaButton
                {
                    ButtonName = "Select\nHangers",
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 11,
                    // Icons light
                    SmallIcon = DirectShapeControl.Utils.HangerSelectionUtils.GetIcon(false, false),
                    LargeIcon = DirectShapeControl.Utils.HangerSelectionUtils.GetIcon(true, false),
                    // Icons dark
                    LargeDarkIcon = DirectShapeControl.Utils.HangerSelectionUtils.GetIcon(true, true),
                    SmallDarkIcon = DirectShapeControl.Utils.HangerSelectionUtils.GetIcon(false, true),
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault(),
                    RefreshButton = () => DirectShapeControl.Utils.HangerSelectionUtils.UpdateRibbonIcons()
                };
            }
        }
        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // IsAuto is read through the type, so the flip persists across runs: false becomes
            // true, giving "Enabled Hangers Group Selection.", and the next run turns it back to
            // "Disabled".
            DirectShapeControl.Utils.HangerSelectionUtils.IsAuto = !DirectShapeControl.Utils.HangerSelectionUtils.IsAuto;


            ShowResultsPopUp = true;
            var isEnable = DirectShapeControl.Utils.HangerSelectionUtils.IsAuto ? "Enabled" : "Disabled";
            ResultsPopUpMessage = isEnable + " Hangers Group Selection.";
            // The cache is cleared only on enabling; disabling leaves it as it is.
            if (DirectShapeControl.Utils.HangerSelectionUtils.IsAuto)
                DirectShapeControl.Utils.Cache.HangerSelectionCache.Instance(Doc).ClearCache();

            // Refresh the ribbon icons.
            Button.RefreshButton?.Invoke();


            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }

    internal class SelectHangersBradeLiaButton : BradeLiaButton
    {
        /// <summary>
        /// isDarkTheme is not used; a theme change just invokes the same refresh delegate that a
        /// toggle does.
        /// </summary>
        public override void UpdateTheme(bool isDarkTheme)
        {
            RefreshButton?.Invoke();
        }
    }
}
