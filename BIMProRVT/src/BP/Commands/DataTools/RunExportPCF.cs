/*
 * Opens the PCF export dialog for the active document after checking that the model has a valid
 * fabrication configuration. RunMethod hands straight to runExportPCF, which logs the start, the
 * model and the view, then shows RunExportPCFDlg modally and logs the end.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement.UI;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;

namespace BP.Commands.DataTools
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class RunExportPCF : IBIMProCommand
    {
        internal static string ToolTipDes = "Export Spools to a PCF file format.";

        internal override bool RequireNetwork
        {
            get
            {
                return false;
            }
        }

        internal override bool RequireJob
        {
            get
            {
                return false;
            }
        }

        internal override bool RequirePackage
        {
            get
            {
                return false;
            }
        }

        internal override BradeLiaButton Button {
            get {
                return new BradeLiaStackedButton()
                {
                    ButtonName = "Export PCF",
                    ButtonID = Name,
                    GroupName = "Data Tools",
                    Order = 5,
                    SmallIcon = EmbeddedResource.ExportPCF_16.IntPtr,
                    LargeIcon = EmbeddedResource.ExportPCF_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.ExportPCF_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.ExportPCF_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = new Func<bool>(() => RibbonBuilder.VisibilityDefault())
                };
            }
        }

        private protected override Result RunMethod()
        {
            return runExportPCF();
        }

        private Result runExportPCF()
        {
            // A non-fabrication model gets a message and returns Succeeded rather than Failed.
            // This check sits outside the try, so an exception thrown by it is not logged here.
            if (!FabricationConfiguration.GetFabricationConfiguration(ActiveUIDoc.Document).HasValidConfiguration())
            {
                TaskDialog.Show("Export PCF", "Cannot be run in non-fabrication models");
                return Result.Succeeded;
            }

            try
            {
                Log.Instance.Info("RunExportPCF start");

                // Records the model and the command view before the dialog opens, so the log shows
                // which document and view the export ran against.
                Log.Instance.Info(ParameterNames.GetLogRevitModel(ActiveUIDoc));
                Log.Instance.Info(ParameterNames.GetLogCommandView(ActiveUIDoc));

                RunExportPCFDlg exportPCFDlg = new RunExportPCFDlg(ActiveUIDoc);
                // ShowDialog blocks until the dialog closes, and its result is not checked.
                // However the dialog is closed, the end is logged and Succeeded is returned.
                exportPCFDlg.ShowDialog();

                Log.Instance.Info("RunExportPCF end");

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Any exception from logging, building or showing the dialog is logged and
                // reported as Failed instead of propagating.
                Log.Instance.Error(ex);
                return Result.Failed;
            }
        }

    }

}
