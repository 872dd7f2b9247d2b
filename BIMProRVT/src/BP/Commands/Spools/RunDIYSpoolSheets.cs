/*
 * Creates spool sheets for assemblies chosen by the user, with BIMProUpdater turned off for the
 * whole run. RunMethod sets that flag and hands the active document to CreateSpoolSheets.
 * CreateSpoolSheets builds a data mapper from the command's settings folder and reads the current
 * selection. It then shows the settings dialog and, once the dialog is confirmed, creates the
 * sheets while a warning-suppression context is open.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DataMapper_Revit;
using ObroLix.DrawingAndProductivity;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Updaters;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools;
using ObroLix.Spools.UI;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System.Collections.Generic;
using ViewFrames_Revit.Sheets;

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunDIYSpoolSheets : IBIMProCommand
    {

        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get { return false; } }
        internal override string ClassName { get { return nameof(RunDIYSpoolSheets); } }
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button { get; }
        private protected override Result RunMethod()
        {
            // The updater is switched off for the whole batch and switched back on afterwards; the
            // reset runs in a finally block, so the flag is cleared even if CreateSpoolSheets throws.
            BIMProUpdater.IsDisabled = true;
            try
            {
                CreateSpoolSheets(ActiveUIDoc, this);
            }
            finally
            {
                BIMProUpdater.IsDisabled = false;
            }
            return Result.Succeeded;
        }

        
        /// <summary>
        /// Static and driven through the passed command, so any IBradeliaCommand_Revit with a
        /// document and settings folder can call it. It returns null when the dialog is cancelled
        /// or yields no settings, and otherwise returns the list produced by
        /// SpoolSheet.CreateSpoolSheets.
        /// </summary>
        internal static List<SpoolSheet> CreateSpoolSheets(UIDocument uiDoc, IBradeliaCommand_Revit bradeliaCommand)
        {
            List<SpoolSheet> created = new List<SpoolSheet>();
            var dataMapper = bradeliaCommand.Doc.GetDataMapDirector(bradeliaCommand.SettingsFolderPath, DataMapperCommands.ManageSpools_Rebuild);


            var assemblies = SpoolHelpers_Revit.GetSelectedAssemblies(uiDoc);
            RunCreateDiySpoolSheetDlg dlg = new RunCreateDiySpoolSheetDlg(uiDoc, null);
            dlg.ShowDialog();
            // Cancelling returns null rather than an empty list, so callers must check for null
            // before using the result.
            if (dlg.ExitState != BIMProWindow.ExitState.SaveAndRun || dlg.Settings == null) { return null; }
            SpoolSheetSettings settings = dlg.Settings;
            // The selection is read before the dialog opens, but the user is asked to pick spools
            // only after the dialog is confirmed and only if nothing was preselected.
            if (assemblies.Count == 0)
            {
                assemblies = SpoolHelpers_Revit.SelectSpools(uiDoc);
            }
            // The using block ends the suppression context as soon as creation finishes, even when
            // creation throws.
            using (var context = BradeLia.Revit.Application.WarningSuppressions.SuppressCreateSpoolSheetWarning(uiDoc.Application))
            {
                created = SpoolSheet.CreateSpoolSheets(uiDoc, assemblies, settings, dataMapper, false);
            }

            // Logged only on the success path; a cancelled dialog returns before this line.
            Log.Instance.Info("RunCreateDIYSpoolSheet end");
            return created;
        }
    }
}
