using Autodesk.Revit.UI;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using BradeLia.Logging;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Provides functionality to set up hanger placement rules in Revit.
    /// </summary>
    public class HangerPlacementRulesSetup
    {
        /// <summary>
        /// Command context whose active document is passed to the rules setup window.
        /// </summary>
        protected RunHangerRules RunHangerPlacementRulesSetup;

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerPlacementRulesSetup"/> class.
        /// </summary>
        /// <param name="bradeliaCommand_Revit">The command context used for Revit operations.</param>
        public HangerPlacementRulesSetup(RunHangerRules bradeliaCommand_Revit)
        {
            RunHangerPlacementRulesSetup = bradeliaCommand_Revit;
        }

        /// <summary>
        /// Executes the method to set up hanger placement rules in the active Revit document.
        /// </summary>
        /// <returns>The result of the execution, which indicates success.</returns>
        public Result RunMethod()
        {
            // Set up placement rules for hangers in the active document
            HangerPlacementRuleWindowUtils.SetupPlacementRules(RunHangerPlacementRulesSetup.ActiveUIDoc);

            // Return success result
            return Result.Succeeded;
        }
    }
}
