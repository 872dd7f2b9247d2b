/*
 * Exposes the hanger settings command. The ribbon button reuses the command's ButtonName and
 * ToolTip properties, and running it goes through a SetupPlacement helper that calls
 * PlacementSetupUtils.GlobalPlacementSetup and reports success.
 */
using Autodesk.Revit.Attributes;
using DirectShapeControl.Utils;
using BradeLia.Revit.Ribbon;
using System;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunHangerSettings : ObroLix.HELPERS.IBIMProCommand
    {
        /// <summary>
        /// These get-only properties are set once per instance, and Button reads ButtonName and
        /// ToolTip from them.
        /// </summary>
        public string CommandName { get; } = "Setup Placement";
        public string ToolTip { get; } = "Setup Placement.";
        public string ButtonName { get; } = "Hanger\nSettings";

        // Overriding base properties using internal modifier
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }
        /// <summary>
        /// Overrides the results popup display duration with 2.
        /// </summary>
        internal override double ResultsPopUpDisplayDuration { get { return 2; } }

        internal override BradeLiaButton Button
        {
            get
            {
                // No VisibilityPredicate or RefreshButton is assigned, so both keep the button
                // type's defaults.
                return new BradeLiaStackedButton
                {
                    ButtonName = ButtonName,
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 2,
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerSettings_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerSettings_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerSettings_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerSettings_16_Dark.IntPtr,
                    ToolTip = ToolTip
                };
            }
        }

        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // A new SetupPlacement wraps this command on each run, and its Result is returned
            // directly.
            var setupPlacement = new SetupPlacement(this);
            return setupPlacement.RunMethod();
        }
    }

    internal class SetupPlacement
    {
        protected RunHangerSettings RunSetupPlacement;

        public SetupPlacement(RunHangerSettings bradeliaCommand_Revit)
        {
            RunSetupPlacement = bradeliaCommand_Revit;
        }

        public Autodesk.Revit.UI.Result RunMethod()
        {
            // This will directly launch the settings form
            PlacementSetupUtils.GlobalPlacementSetup();
            
            // Succeeded is returned once GlobalPlacementSetup comes back, with no check of what
            // the form did.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
