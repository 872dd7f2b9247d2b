/*
 * Shows a modal parameter-upgrade dialog for one Revit command. A view model built from the
 * command's settings folder and a data updater bound to its document are passed to the dialog.
 * Both values are read through the stored command each time they are used.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Data;
using BradeLia.ParametersTransition;
using BradeLia.ParametersTransition.UI;
using BradeLia.ParametersTransition.ViewModels;
using BradeLia.Revit;
using Autodesk.Revit.DB.Electrical;
namespace BradeLia.ParameterTransition.Revit
{
    /// <summary>
    /// Opens the parameter-upgrade dialog for the command's document and settings folder.
    /// </summary>
    internal class ParameterTransitioner
    {
        IBradeliaCommand_Revit Command;
        internal string SettingsFolderPath
        {
            get
            {
                return Command.SettingsFolderPath;
            }
        }


        internal Document Document { get { return Command.Doc; } }

        /// <summary>
        /// The command is stored as given, and both properties read from it, so it must be set
        /// before either property is used.
        /// </summary>
        public ParameterTransitioner(IBradeliaCommand_Revit command)
        {
            Command = command;
        }
        /// <summary>
        /// Always returns Succeeded, whether the dialog was cancelled or the update failed.
        /// </summary>
        internal Result RunParameterTransitioner(bool isUpdateDataTabShouldBeOpened = false)
        {
            var viewModel = new ProjectParameterUpgrade_ViewModel(SettingsFolderPath, isUpdateDataTabShouldBeOpened);
            var dataUpdater = new ParamDataUpdater_Revit(Document);
            var dialog = new UpdateProjectParametersDlg(viewModel, dataUpdater);
            // ShowDialog blocks until the dialog closes, so the method returns only after that.
            dialog.ShowDialog();
            return Result.Succeeded;
        }
    }
}
