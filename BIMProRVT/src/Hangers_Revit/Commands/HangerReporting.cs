/*
 * Builds a hanger report for a fabrication model and shows it in a modal dialog. It stops early
 * with a message if the model has no valid fabrication configuration or if no hanger can be found.
 * Hangers come from the current selection first, and from the active view only when none are
 * selected. Each hanger goes to GetHanger together with the active view's MEP curves and straight
 * fabrication parts and a dedicated hanger 3D view, and each call yields one report row plus a
 * list of rod and bearer cuts.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS;
using ObroLix.Hangers;
using ObroLix.Hangers.UI;
using ObroLix.ProjectManagement;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using System.Collections.Generic;
using System.Linq;

namespace Hangers_Revit.Commands
{
    internal class HangerReporting
    {
        /// <summary>
        /// Supplies the document, views, model name, settings folder and UI flag. Every property
        /// below reads through it on each access, so it must be set before any of them is used.
        /// </summary>
        private IBradeliaCommand_Revit Command;
        internal UIDocument ActiveUIDoc
        {
            get
            {
                return Command.ActiveUIDoc;
            }
        }
        internal View ActiveView
        {
            get
            {
                return Command.ActiveView;
            }
        }
        internal Document Doc
        {
            get
            {
                return Command.Doc;
            }
        }
        internal string ModelName
        {
            get
            {
                return Command.ModelName;
            }
        }
        internal string SettingsFolderPath
        {
            get
            {
                return Command.SettingsFolderPath;
            }
        }
        internal bool HasUI
        {
            get
            {
                return Command.HasUI;
            }
        }

        public HangerReporting(IBradeliaCommand_Revit command)
        {
            Command = command;
        }

        internal Result RunHangerReporting()
        {
            var model = new HangerReport();
            var rodAndBearerReport = new HangerRodAndBearerReport();

            var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(Doc);

            // This refusal also returns Succeeded, so the command ends normally once the message
            // has been shown.
            if (!fabricationConfiguration.HasValidConfiguration())
            {
                TaskDialog.Show("Hanger Reporting", "Cannot be run in non-fabrication models");
                return Result.Succeeded;
            }

            Log.Instance.Info("RunHangerReporting start");
            Log.Instance.Info(ParameterNames.GetLogRevitModel(ActiveUIDoc));
            Log.Instance.Info(ParameterNames.GetLogCommandView(ActiveUIDoc));

            ActiveUIDoc.RefreshActiveView();
            var activeViewElements_Hangers = Selections.GetSelectedElements(ActiveUIDoc, BuiltInCategory.OST_FabricationHangers, false).OfType<FabricationPart>().ToList();
            if (activeViewElements_Hangers.Count == 0)
            {
                // This fallback runs only when no fabrication hanger is selected, and it then
                // takes every hanger visible in the active view.
                activeViewElements_Hangers = Selections.GetActiveViewElements(Doc, BuiltInCategory.OST_FabricationHangers).OfType<FabricationPart>().ToList();
                if (activeViewElements_Hangers.Count == 0)
                {
                    TaskDialog.Show("Error", "Go to a View with one or more ITM hanger(s) and try again.");
                    Log.Instance.Info("RunHangerReporting fail");
                    return Result.Succeeded;
                }
            }

            var factory = new FabProObjectFactory(Doc, new Creation.FabProObjectSettings());
            // Collected once and passed to every GetHanger call. An element qualifies if it is an
            // MEPCurve or a fabrication part that is straight.
            var activeViewElements_MepCurves = Selections.GetActiveViewElements(ActiveUIDoc.Document).Where(p => p is MEPCurve || (p as FabricationPart)?.IsAStraight() == true).ToList();

            View3D _view3D = Doc.GetHangerView();
            FabProObjectFactory controller = factory;
            var attachmentFamilies = controller.AttachmentFamilies;
            var activeView = ActiveView;
            // Activates the hanger 3D view and then returns to the view the user started in. The
            // lookup after the loop closes the 3D view if it is still open.
            ActiveUIDoc.SetActiveView_Safe(_view3D);
            ActiveUIDoc.SetActiveView_Safe(activeView);

            foreach (var hanger in activeViewElements_Hangers)
            {
                // Each hanger yields one report entry and its rod and bearer cuts through the out
                // parameters. The cuts are wrapped in HangerCutView for the second report.
                FabProObjectExtensions_Revit.GetHanger(controller.ElementPool,
                                          Doc,
                                          fabricationConfiguration,
                                          hanger,
                                          attachmentFamilies,
                                          out Hanger hangerReport,
                                          out List<HangerCut> rodsAndBearers,
                                          _view3D,
                                          activeViewElements_MepCurves);
                model.Report.Add(hangerReport);
                rodAndBearerReport.RodsAndBearers.AddRange(rodsAndBearers.Select(x => new HangerCutView(x)));

            }

            //Close 3D view
            var openView = ActiveUIDoc.GetOpenUIViews().FirstOrDefault(p => p.ViewId == _view3D.Id);
            if (openView != null)
            {
                openView.CloseView_Safe();
            }

            var hangerReportFormSettings = new SettingsXML<HangerReportFormSettings>(SettingsFolderPath, ModelName, null, true);
            var dlg = new RunHangerReportingDlg(model, rodAndBearerReport, Doc, hangerReportFormSettings);
            // ShowDialog blocks until the user closes the dialog, so the hanger ids and the end
            // marker are logged only afterwards.
            dlg.ShowDialog();
            Log.Instance.Info(ParameterNames.GetLogElementIds(activeViewElements_Hangers.Select(p => p.Id)));
            Log.Instance.Info("RunHangerReporting end");
            return Result.Succeeded;
        }



    }


}
