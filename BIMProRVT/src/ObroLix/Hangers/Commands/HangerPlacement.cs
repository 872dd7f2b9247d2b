/*
 * Drives batch hanger placement through a HangerPlacementEngine constructed in its non-single
 * mode. It runs three steps in order: initial selection, building the data model through the
 * engine's dialog, and placement over every straight set by rule.
 */
using Autodesk.Revit.UI;
using ObroLix.HELPERS;

namespace ObroLix.Hangers.Commands
{
    public class HangerPlacement
    {
        private IBradeliaCommand_Revit Command;
        internal UIDocument ActiveUIDoc => Command.ActiveUIDoc;
        internal Autodesk.Revit.DB.View ActiveView => Command.ActiveView;
        private HangerPlacementEngine HangerEngine { get; set; }

        public HangerPlacement(IBradeliaCommand_Revit command)
        {
            Command = command;
            HangerEngine = new HangerPlacementEngine(false);
        }

        internal Result RunMethod()
        {
            //Initial selection and check if vaild
            var result = HangerEngine.GetInitialSelectionSetup(ActiveUIDoc);
            if (result == Result.Cancelled) return result;

            result = HangerEngine.BuildDataModel(Command);
            if (result == Result.Cancelled) return result;
            // Save-and-close ends the command after the settings step and returns BuildDataModel's
            // result without placing anything.
            if (HangerEngine.DataModel.IsSaveAndClose) return result;
            if (HangerEngine.StraightSetsByRule.Count == 0)
                return HangerEngine.CancelAndLogReason("No valid rules selected.");

            // The null point and null straight make the engine place by rule instead of at one
            // picked location.
            return HangerEngine.HangerPlacement(Command, null, null);


        }
    }
}
