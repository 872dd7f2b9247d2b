/*
 * Runs the global hanger placement setup for RunHangerSettings. The constructor stores the
 * command, and RunMethod calls the static PlacementSetupUtils.GlobalPlacementSetup and reports
 * success.
 */
using Autodesk.Revit.UI;
using DirectShapeControl.Compatibility.DataStorage;
using DirectShapeControl.Utils;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    internal class SetupPlacement
    {
        // RunHangerSettings instance. Most details and payloads can be retrieved from there
        protected RunHangerSettings RunSetupPlacement;

        public SetupPlacement(RunHangerSettings bradeliaCommand_Revit)
        {
            // Assign
            RunSetupPlacement = bradeliaCommand_Revit;
        }

        /// <summary>
        /// Returns Succeeded whenever GlobalPlacementSetup returns. The stored command is not read
        /// in this method.
        /// </summary>
        public Result RunMethod()
        {
            PlacementSetupUtils.GlobalPlacementSetup();

            return Result.Succeeded;
        }
    }
}
