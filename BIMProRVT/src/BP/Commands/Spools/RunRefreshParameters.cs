/*
 * Refreshes spool data on the active document. It loads spool sheet settings through
 * SpoolSheetSettings.GetFromModelOrUser, passes them with the active UI document to SetSpoolData,
 * and returns that object's GetResult as the command's result.
 */
using ObroLix.HELPERS;
using ObroLix.Spools.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.UI.Extensions;
using BradeLia.Logging;
using ObroLix.Spools;
using ViewFrames_Revit.Sheets;
using Spooling_Revit;

namespace BP.Commands.Spools
{
    internal class RunRefreshParameters : IBIMProCommand
    {

        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button { get; }
        private protected override Result RunMethod()
        {
            var settings = SpoolSheetSettings.GetFromModelOrUser(Doc);

            var setdata = new SetSpoolData(ActiveUIDoc, settings, null);


            return setdata.GetResult();
        }
    }
}
