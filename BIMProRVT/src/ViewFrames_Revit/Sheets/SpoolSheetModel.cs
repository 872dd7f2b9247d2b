/*
 * Copies a spool sheet into a plain model: names of its assembly, title block and logo, its four
 * fabrication-object lists, one model per isometric, elevation and plan view, and a model for each
 * schedule the sheet has. The parameterless constructor leaves every property null; the other
 * constructor fills them from a non-null sheet.
 */
using Autodesk.Revit.DB;
using ObroLix.ProjectManagement;
using System.Collections.Generic;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    internal class SpoolSheetModel
    {
        public string AssemblyName { get; set; }
        public string TitleBlockName { get; set; }
        public string LogoName { get; set; }
        public List<FabProObject_Revit> FabProMaterials { get; set; }
        public List<FabProObject_Revit> FabProCuts { get; set; }
        public List<FabProObject_Revit> FabProJoints { get; set; }
        public List<FabProObject_Revit> FabProHangers { get; set; }
        public List<BIMProViewIsometricModel> IsometricViewModels { get; set; }
        public List<BIMProViewElevationModel> ElevationViewModels { get; set; }
        public List<BIMProViewPlanModel> PlanViewModels { get; set; }
        public BomScheduleModel BomSchedule { get; set; }
        public BomScheduleModel SecondBomSchedule { get; set; }
        public HangerBomScheduleModel HangerBomSchedule { get; set; }
        public CutListScheduleModel CutListSchedule { get; set; }
        public CutListScheduleModel SecondCutListSchedule { get; set; }
        public JointScheduleModel JointSchedule { get; set; }

        /// <summary>
        /// Nothing is initialised here, so the view lists are null until a caller assigns them.
        /// </summary>
        public SpoolSheetModel()
        {
        }

        internal SpoolSheetModel(SpoolSheet spoolSheet)
        {
            // A null sheet gives the same all-null result as the parameterless constructor.
            if (spoolSheet != null)
            {
                // AssemblyName stays null when the sheet has no spool assembly or that assembly
                // has no Assembly.
                this.AssemblyName = spoolSheet.SpoolAssembly?.Assembly?.Name;
                // If the title block or its instance is missing, the null-conditional chain passes
                // null for both the family name and the type name.
                this.TitleBlockName = ObroLix.HELPERS.BIMProFamilyName.GetFullName(spoolSheet.Titleblock?.Instance?.Symbol.FamilyName, spoolSheet.Titleblock?.Instance?.Symbol.Name);
                this.LogoName = spoolSheet.Logo?.Name;
                // These four assignments share the sheet's own list instances rather than copying
                // them, so later changes to a list are visible through both objects.
                this.FabProMaterials = spoolSheet.FabProMaterials;
                this.FabProCuts = spoolSheet.FabProCuts;
                this.FabProJoints = spoolSheet.FabProJoints;
                this.FabProHangers = spoolSheet.FabProHangers;
                // Each view list is rebuilt in the sheet's order, one model per view; the sheet's
                // view collections must be non-null or the loop throws.
                this.IsometricViewModels = new List<BIMProViewIsometricModel>();
                foreach (var view in spoolSheet.IsometricViews)
                {
                    this.IsometricViewModels.Add(new BIMProViewIsometricModel(view));
                }
                this.ElevationViewModels = new List<BIMProViewElevationModel>();
                foreach (var view in spoolSheet.ElevationViews)
                {
                    this.ElevationViewModels.Add(new BIMProViewElevationModel(view));
                }
                this.PlanViewModels = new List<BIMProViewPlanModel>();
                foreach (var view in spoolSheet.PlanViews)
                {
                    this.PlanViewModels.Add(new BIMProViewPlanModel(view));
                }
                // Schedules are optional: a missing one leaves its property null rather than
                // holding an empty model.
                if (spoolSheet.BomSchedule != null)
                    this.BomSchedule = new BomScheduleModel(spoolSheet.BomSchedule);
                if (spoolSheet.SecondBomSchedule != null)
                    this.SecondBomSchedule = new BomScheduleModel(spoolSheet.SecondBomSchedule);
                if (spoolSheet.HangerBomSchedule != null)
                    this.HangerBomSchedule = new HangerBomScheduleModel(spoolSheet.HangerBomSchedule);
                if (spoolSheet.CutListSchedule != null)
                    this.CutListSchedule = new CutListScheduleModel(spoolSheet.CutListSchedule);
                if (spoolSheet.SecondCutListSchedule != null)
                    this.SecondCutListSchedule = new CutListScheduleModel(spoolSheet.SecondCutListSchedule);
                if (spoolSheet.JointSchedule != null)
                    this.JointSchedule = new JointScheduleModel(spoolSheet.JointSchedule);
            }
        }
    }
}
