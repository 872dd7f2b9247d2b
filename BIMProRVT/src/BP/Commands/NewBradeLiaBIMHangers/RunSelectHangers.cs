/*
 * Toggles a static automatic-selection flag for hangers and keeps the ribbon icon in step with it.
 * RunMethod flips HangerSelectionUtils.IsAuto and sets a pop-up message from the new state. When
 * the flag turns on, it clears the document's HangerSelectionCache. It then calls the button's
 * RefreshButton, which runs HangerSelectionUtils.UpdateRibbonIcons. SelectHangersBradeLiaButton
 * routes theme changes through the same refresh. Because IsAuto is static, the state is shared by
 * every run of the command.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using System.Windows.Controls.Primitives;
using DirectShapeControl.Utils.Cache;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunSelectHangers : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        internal static string ToolTipDes = "Toggle this button to enable automatic selection of all associated BRADELIA BIM Hangers along a run when you click on a hanger. Continue adding to your selection by clicking additional hangers. Press \"Escape\" to quickly deselect all selected hangers.";

        /// <summary>
        /// Icons come from HangerSelectionUtils.GetIcon calls with size and dark-mode flags instead
        /// of embedded resources. Each read of Button builds a new instance. The refresh called at
        /// the end of RunMethod still works on such a copy, because its lambda only calls the
        /// static UpdateRibbonIcons.
        /// </summary>
        internal override BradeLiaButton Button => new SelectHangersBradeLiaButton
        {
            ButtonName = "Select\nHangers",
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 11,

            SmallIcon = HangerSelectionUtils.GetIcon(),
            LargeIcon = HangerSelectionUtils.GetIcon(true),
            LargeDarkIcon = HangerSelectionUtils.GetIcon(true, true),
            SmallDarkIcon = HangerSelectionUtils.GetIcon(darkMode: true),

            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
            RefreshButton = () =>
            {
                HangerSelectionUtils.UpdateRibbonIcons();
            },
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // Flip the state
            HangerSelectionUtils.IsAuto = !HangerSelectionUtils.IsAuto;

            // Setting ShowResultsPopUp asks the base class to show ResultsPopUpMessage after the
            // run.
            ShowResultsPopUp = true;
            // Example: if IsAuto was false before this run, it is now true and the message reads
            // "Enabled Hangers Group Selection."
            var resultString = HangerSelectionUtils.IsAuto ? "Enabled" : "Disabled";
            ResultsPopUpMessage = $"{resultString} Hangers Group Selection.";

            // Clear cache if auto is on
            if (HangerSelectionUtils.IsAuto)
            {
                // The cache for this document is cleared only on the switch to enabled; turning
                // the feature off leaves it as it was.
                HangerSelectionCache.Instance(Doc).ClearCache();
            }

            // Update visuals instantly
            Button.RefreshButton?.Invoke();

            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Button subclass whose theme handling goes through RefreshButton.
    /// </summary>
    internal class SelectHangersBradeLiaButton : BradeLiaButton
    {
        /// <summary>
        /// isDarkTheme is not read here; the refresh delegate chooses the icons through
        /// UpdateRibbonIcons.
        /// </summary>
        public override void UpdateTheme(bool isDarkTheme)
        {
            RefreshButton?.Invoke();
        }
    }
}
