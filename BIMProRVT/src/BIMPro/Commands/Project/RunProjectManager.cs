/*
 * Opens the project manager dialog and, when the user confirms, writes the chosen job and package
 * into the active model. RunMethod builds Revit-specific form data and a controller, joins them in
 * a view model and shows the dialog modally. After the dialog closes, the controller is called in
 * a fixed order: assign the job, then assign the package, then optionally update the elements. If
 * the dialog is cancelled or closed, the command returns Cancelled and none of those calls run.
 */
using ProjectManager_Revit.DataModels.Project;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using PriraFen.Controllers_2_5;
using System;
using System.Collections.Generic;

namespace BIMPro.Commands.Project
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunProjectManager : IBIMProCommand
    {
        internal static string ToolTipDes = "Access all project-related functions in one place. Create & Assign Jobs & Packages with ease.";
        internal override bool RequireNetwork => true;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;


        /// <summary>
        /// This is read through ActiveUIDoc on every access, so it follows whichever document is
        /// active at the moment the property is used.
        /// </summary>
        public Autodesk.Revit.DB.Document Document => ActiveUIDoc.Document;
        /// <summary>
        /// FormData and Controller are both assigned afresh in every RunMethod call, so values from
        /// an earlier run are replaced rather than reused.
        /// </summary>
        public IProjectManager_FormData FormData { get; set; }
        public EvteRex.DataModels.Project.IProjectManager_Controller Controller { get; set; }

        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Project\nManager",
            ButtonID = Name,
            GroupName = "Project",
            Order = 2d,
            SmallIcon = EmbeddedResource.ViewJobDetails_16.IntPtr,
            LargeIcon = EmbeddedResource.ViewJobDetails_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ViewJobDetails_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ViewJobDetails_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        private protected override Result RunMethod()
        {
            var result = Result.Succeeded;

            FormData = new Revit_Core.Application.ProjectManager_FormData_Revit(Document);
            Controller = new Revit_Core.Controllers.ProjectManager_Controller_Revit(ActiveUIDoc);

            var viewModel = new EvteRex.DataModels.Project.ProjectManager_ViewModel(FormData, Controller);

            var dlg = new EvteRex.UI.Project.ProjectManagerDlg(viewModel);
            dlg.ShowDialog();

            // DialogResult is a nullable bool, and GetValueOrDefault turns null into false.
            // Closing the window without an explicit result therefore counts as a cancel.
            if (!dlg.DialogResult.GetValueOrDefault())
                return Result.Cancelled;

            var job = viewModel.SelectedProject.Job;
            if (job != null)
            {
                // The job is assigned before the package, and the view model's
                // UpdateProjectInformation flag travels with it so the controller receives the
                // user's choice about project information.
                Controller.AssignJobToModel(job, viewModel.UpdateProjectInformation);
            }

            if (viewModel.SelectedPackage?.Package != null)
            {
                var package = viewModel.SelectedPackage.Package;
                if (package != null)
                {
                    Controller.AssignPackageToModel(package);
                }

                // Elements are updated only after a package has been assigned, and only when the
                // dialog's UpdateElements option is set.
                if (package != null && viewModel.UpdateElements)
                {
                    Controller.UpdateElements();
                }
            }
            
            return result;
        }
    }
}
