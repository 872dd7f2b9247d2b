/*
 * Captures a spool sheet's state into a plain property object: the assembly, title block and logo
 * names, the material, cut, joint and hanger lists, one model per isometric, elevation and plan
 * view, and a model for each schedule the sheet has. All the work happens in the constructor that
 * takes a SpoolSheet. The empty constructor leaves every property null so callers can fill it in
 * themselves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.ProjectManagement;
using BradeLia;
using BradeLia.Controllers;
using BradeLia.FabProReports_Revit.Schedule;
using BradeLia.Revit;
using BradeLia.Revit.Data;
using BradeLia.Revit.Enumerations.Orientation;
using BradeLia.Revit.Spatial.Intersections;
using BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Traversal.Statistics;
using BradeLia.Revit.Utilities;
using BradeLia.ViewFrames;
using BradeLia.ViewFrames.Views;
using BradeLia.ViewFrames.Tags;
using BradeLia.ViewFrames_Revit.Helpers;
using BradeLia.ViewFrames_Revit.Helpers.Color_Revit;
using BradeLia.ViewFrames_Revit.Views;
using BradeLia.ViewFrames.Schedules;
using ZalraVel.Data.Drawings;
using ZalraVel.Data.Types;
using Newtonsoft.Json;
using ODDrawings;
using System.Collections.Generic;
using System.Windows;
using Brimeto.FieldLink;
using Brimeto.FieldLink.Job.Interface;
using Tags = BradeLia.ViewFrames.Tags;
using ViewFrames = BradeLia.ViewFrames;
using ZalraVel.Data;
using BradeLia.ViewFrames.Helpers.Logger;
using BradeLia.ViewFrames_Revit.Helpers.Revit;
using ObroLix;
using ObroLix.Schedules.Definitions;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
    }

    /// <summary>
    /// Property bag for one spool sheet. A schedule property left null means the sheet had no such
    /// schedule.
    /// </summary>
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
        /// Leaves every property null, for callers that set them one by one.
        /// </summary>
        public SpoolSheetModel()
        {
        }

        /// <summary>
        /// Passing a null sheet gives the same all-null object as the empty constructor.
        /// </summary>
        internal SpoolSheetModel(SpoolSheet spoolSheet)
        {
            if (spoolSheet != null)
            {
                // Null when the sheet has no assembly wrapper or the wrapper holds no assembly.
                this.AssemblyName = spoolSheet.SpoolAssembly?.Assembly?.Name;
                // When the title block or its instance is missing, GetFullName receives null for
                // both the family name and the type name. The name that results from that is
                // decided by GetFullName.
                this.TitleBlockName = BIMProFamilyName.GetFullName(spoolSheet.Titleblock?.Instance?.Symbol.FamilyName, spoolSheet.Titleblock?.Instance?.Symbol.Name);
                this.LogoName = spoolSheet.Logo?.Name;

                // These assign the sheet's own list objects rather than copies, so later changes
                // to the sheet's lists show through this model, and the reverse.
                this.FabProMaterials = spoolSheet.FabProMaterials;
                this.FabProCuts = spoolSheet.FabProCuts;
                this.FabProJoints = spoolSheet.FabProJoints;
                this.FabProHangers = spoolSheet.FabProHangers;

                // Each view gets exactly one model, in the same order as the sheet's list. An
                // empty view list therefore yields an empty list here, not null.
                this.IsometricViewModels = new List<BIMProViewIsometricModel>();
                foreach (BIMProViewIsometric _view in spoolSheet.IsometricViews)
                    this.IsometricViewModels.Add(new BIMProViewIsometricModel(_view));

                this.ElevationViewModels = new List<BIMProViewElevationModel>();
                foreach (BIMProViewElevation _view in spoolSheet.ElevationViews)
                    this.ElevationViewModels.Add(new BIMProViewElevationModel(_view));

                this.PlanViewModels = new List<BIMProViewPlanModel>();
                foreach (BIMProViewPlan _view in spoolSheet.PlanViews)
                    this.PlanViewModels.Add(new BIMProViewPlanModel(_view));


                // Each schedule model is built only when the sheet actually has that schedule;
                // otherwise the property stays null. This is how a missing second BOM or second
                // cut list shows up to readers of the model.
                if (spoolSheet.BomSchedule != null)
                {
                    this.BomSchedule = new BomScheduleModel(spoolSheet.BomSchedule);
                }
                if (spoolSheet.SecondBomSchedule != null)
                {
                    this.SecondBomSchedule = new BomScheduleModel(spoolSheet.SecondBomSchedule);
                }
                if (spoolSheet.HangerBomSchedule != null)
                {
                    this.HangerBomSchedule = new HangerBomScheduleModel(spoolSheet.HangerBomSchedule);
                }
                if (spoolSheet.CutListSchedule != null)
                {
                    this.CutListSchedule = new CutListScheduleModel(spoolSheet.CutListSchedule);
                }
                if (spoolSheet.SecondCutListSchedule != null)
                {
                    this.SecondCutListSchedule = new CutListScheduleModel(spoolSheet.SecondCutListSchedule);
                }
                // The joint schedule follows the same rule, so it stays null when the sheet has no
                // joint schedule.
                if (spoolSheet.JointSchedule != null)
                {
                    this.JointSchedule = new JointScheduleModel(spoolSheet.JointSchedule);
                }
            }
        }
    }
}
