/*
 * Hands the active UI document of the wrapped RunHangerRules command to
 * HangerPlacementRuleWindowUtils.SetupPlacementRules, and returns Succeeded unless that call
 * throws.
 */
namespace JALLEVIO.Commands.NewBradeLiaBIMHangers
{
    using Autodesk.Revit.UI;
    using DirectShapeControl.Utils;
    using ObroLix.HELPERS;

    public class HangerPlacementRulesSetup
    {
        protected RunHangerRules RunHangerPlacementRulesSetup;

        public HangerPlacementRulesSetup(RunHangerRules bradeliaCommand_Revit)
        {
            this.RunHangerPlacementRulesSetup = bradeliaCommand_Revit;
        }

        public Result RunMethod()
        {
            HangerPlacementRuleWindowUtils.SetupPlacementRules(this.RunHangerPlacementRulesSetup.ActiveUIDoc);

            return Result.Succeeded;
        }
    }
}
