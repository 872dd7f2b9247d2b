/*
 * Checks run before a command does its work, each returning true when one precondition holds: the
 * user is signed in, is licensed for the command's product, the model has a job, the model has a
 * package, or the network is reachable. With silentFailValidation false, several checks first try
 * to close the gap through UI (the login dialog, the project manager via lauchJobUI, or the
 * package manager) and then report whether that worked. With it true they return false without
 * showing anything.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using EvteRex.DataModels.Project;
using EvteRex.UI.Project;
using CydeVio;
using Revit_Core.Application;
using Revit_Core.Controllers;
using System.Windows;

namespace ObroLix.HELPERS
{
    class CommandHelpers
    {
        internal static bool ValidateAuthentication(Document doc, bool requireNoOtherBradeLiaAppsInstalled, bool silentFailValidation = false)
        {
            // Without a sign-in, a silent call or a null document returns false at once; otherwise
            // the login dialog runs and the state is read again, so true means the user was
            // already signed in or signed in now.
            if (!RevitRunTime.IsAuthenticated)
            {
                if (silentFailValidation || doc == null)
                {
                    return false;
                }

                LoginExtensions.RunLogin(new LoginDataModel());
                if (!RevitRunTime.IsAuthenticated)
                {
                    Log.Instance.Info("ValidateAuthentication failed");
                    return false;
                }
            }
            return true;
        }


        internal static bool ValidateProductAccess(IBradeliaCommand_Revit command, bool silentFailValidation = false)
        {
            if (!RevitRunTime.IsAuthenticated)
            {
                return false;
            }

            // && binds tighter than ||, so access is granted when the user holds the licence
            // matching the command's product, or holds both the BIMPro and HangerWorks licences
            // whatever the product. Example: a HangerWorks_Legacy command with IsHangerWorksUser
            // true passes even if IsBIMProUser is false.
            bool hasAccess = (command.BradeLiaProduct == BradeLiaProducts.BIMPro && BradeLiaFabRestClient.Instance.IsBIMProUser)
                || ((command.BradeLiaProduct == BradeLiaProducts.HangerWorksPro || command.BradeLiaProduct == BradeLiaProducts.HangerWorks_Legacy) && BradeLiaFabRestClient.Instance.IsHangerWorksUser)
                || BradeLiaFabRestClient.Instance.IsBIMProUser && BradeLiaFabRestClient.Instance.IsHangerWorksUser;

            // The silent flag only suppresses the log line; the value returned is hasAccess either
            // way.
            if (!silentFailValidation && !hasAccess)
            {
                Log.Instance.Info("ValidateProductAccess failed");
                return false;
            }

            return hasAccess;
        }


        internal static bool ValidateJob(UIDocument uiDoc, bool silentFailValidation = false)
        {
            var job = uiDoc.Document.GetAssignedJob();
            if (job == null)
            {
                if (silentFailValidation)
                {
                    return false;
                }

                // With no job assigned, the project manager dialog is shown and the check passes
                // only if a job was picked and assigned there.
                bool showJobUI = lauchJobUI(uiDoc);
                if (!showJobUI)
                {
                    Log.Instance.Info("ValidateJob failed");
                    return false;
                }
            }
            return true;
        }


        internal static bool ValidatePackage(UIDocument uiDoc, bool silentFailValidation = false)
        {
            var job = uiDoc.Document.GetAssignedJob();
            var package = uiDoc.Document.GetAssignedPackage(job?.Id);

            if (package == null)
            {
                if (silentFailValidation)
                {
                    return false;
                }

                var selectedElements = ElementSelections.GetSelectedElements(uiDoc);
                // The package manager works on the user's selection, or on the active view's
                // elements when nothing is selected; a Succeeded result counts as success without
                // reading the package again.
                if (selectedElements.Count == 0)
                    selectedElements = Selections.GetActiveViewElements(uiDoc.Document);
                var packageManager = new PackageManager(uiDoc, selectedElements);
                if (packageManager.GetResult() != Autodesk.Revit.UI.Result.Succeeded)
                {
                    Log.Instance.Info("ValidatePackage failed");
                    return false;
                }
            }
            return true;
        }


        internal static bool ValidateNetworkAvailable(bool silentFailValidation = false)
        {
            var networkTest = new RunNetworkTest();
            if (!networkTest.CONNECTED)
            {
                if (silentFailValidation)
                {
                    return false;
                }

                // Not being connected always yields false; the dialog only informs the user.
                UI.RunNoNetworkDlg runNoNetwork = new UI.RunNoNetworkDlg();
                runNoNetwork.ShowDialog();
                return false;
            }

            return true;
        }

        private static bool lauchJobUI(UIDocument uiDoc)
        {
            bool success = false;
            var project_FormData = new ProjectManager_FormData_Revit(uiDoc.Document);
            var project_controller = new ProjectManager_Controller_Revit(uiDoc);
            var projectMangerWindow = new ProjectManager_ViewModel(project_FormData, project_controller);
            var projectManager = new ProjectManagerDlg(projectMangerWindow);
            projectManager.ShowDialog();
            // The job is assigned only when the modal dialog closes with a selected project that
            // carries a Job; closing without one leaves success false.
            if (projectMangerWindow.SelectedProject != null)
            {
                if (projectMangerWindow.SelectedProject?.Job != null)
                {
                    project_controller.AssignJobToModel(projectMangerWindow.SelectedProject.Job, projectMangerWindow.UpdateProjectInformation);
                    success = true;
                }
            }

            return success;
        }


    }
}
