/*
 * Adds the Hanger Settings button. RunMethod creates a SetupPlacement for this command and returns
 * its result; SetupPlacement in turn calls the global placement setup. The button is a stacked
 * button whose label and tooltip come from the instance properties.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using System;
using BradeLia.UI.Extensions;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunHangerSettings : IBIMProCommand
    {
        public string CommandName { get; } = "Setup Placement";
        public string ToolTip { get; } = "Setup Placement.";
        public string ButtonName { get; } = "Hanger\nSettings";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// Overrides the base class's result pop-up duration with 2. The unit and the default value
        /// are defined in the base class.
        /// </summary>
        internal override double ResultsPopUpDisplayDuration => 2;

        /// <summary>
        /// Order 2 in the hangers group. No VisibilityPredicate is assigned here, unlike the
        /// placement buttons.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = ButtonName,
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 2,
            SmallIcon = EmbeddedResource.HangerSettings_16.IntPtr,
            LargeIcon = EmbeddedResource.HangerSettings_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.HangerSettings_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.HangerSettings_16_Dark.IntPtr,

            ToolTip = ToolTip,
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // SetupPlacement keeps this command and calls
            // PlacementSetupUtils.GlobalPlacementSetup. Its result is always Succeeded.
            var setupPlacement = new SetupPlacement(this);
            return setupPlacement.RunMethod();
        }
    }
}
