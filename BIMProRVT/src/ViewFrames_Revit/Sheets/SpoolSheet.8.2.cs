/*
 * Reads a spool sheet's isometric and elevation viewports into view wrappers and builds the
 * sheet's schedules: bill of materials, hanger BOM, cut list, joint tracking and user-defined
 * schedules. After placement, it re-fits view extents on the sheet grid, pulls viewports back
 * inside the titleblock, and colors views by service or by spool. Every step works on the shared
 * sheet state (Sheet, SheetGrid, SpoolAssembly, the view lists and the schedule fields) and reads
 * flags from SpoolSheetSettings. Most public steps catch their own exceptions, log them and add a
 * line to ErrorMessages, so one failing step does not stop the rest.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia;
using BradeLia.Common.Classes;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Net.Utilities.StringValidators;
using BradeLia.Revit.Conversion;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using ZalraVel;
using ZalraVel.Data;
using EvteRex.DataModels.Colors;
using Revit_Core.Application;
using Revit_Core.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;
using ViewFrames.Schedules;
using ViewFrames.Sheets;
using ViewFrames.Views;
using ViewFrames_Revit.Logging;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Testing;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        #region Public Methods

        /// <summary>
        /// Wraps every 3D view placed on the sheet as an isometric view, using the spool assembly
        /// centre as the sketch origin and the viewport's grid placement as its definition.
        /// Viewports whose view element cannot be resolved are skipped. The result follows the
        /// collector's order, and an empty list is returned when the sheet has no 3D viewports.
        /// </summary>
        public static List<BIMProViewIsometric> ReadIsoViews(ViewSheet viewSheet, BIMProSheetGrid sheetGrid, SpoolSheet spoolSheet)
        {
            var views = new List<BIMProViewIsometric>();

            var doc = viewSheet.Document;

            // Collecting with the sheet id as owner view limits the search to viewports placed on
            // this sheet.
            var viewports = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(Viewport))
                                                                               .Cast<Viewport>().ToList();

            foreach (var viewport in viewports)
            {
                // A viewport whose ViewId no longer resolves to a View is ignored rather than
                // failing the whole read.
                if (!(doc.GetElement(viewport.ViewId) is View view))
                    continue;

                if (view is View3D isoView)
                {
                    // SpoolSheet is passed in only for its assembly centre, which anchors the
                    // sketchable view.
                    SketchableView_Revit skView = new SketchableView_Revit(isoView, spoolSheet.SpoolAssembly.Center);
                    SheetElementDefinition viewDef = ReadViewDefinition(viewSheet, sheetGrid, viewport);
                    BIMProViewIsometric bpIsoView = new BIMProViewIsometric(skView, viewDef, viewport);
                    views.Add(bpIsoView);
                }
            }

            return views;
        }

        /// <summary>
        /// Replaces the ElevationViews list with a fresh read of the current sheet, discarding any
        /// earlier wrappers.
        /// </summary>
        public void ReadElevViewport()
        {
            ElevationViews = ReadElevViews(Sheet, SheetGrid, this);
        }

        /// <summary>
        /// Same flow as ReadIsoViews, but keeps only section views whose view direction is
        /// horizontal, which separates elevations from plan-like sections.
        /// </summary>
        public static List<BIMProViewElevation> ReadElevViews(ViewSheet viewSheet, BIMProSheetGrid sheetGrid, SpoolSheet spoolSheet)
        {
            var views = new List<BIMProViewElevation>();

            var doc = viewSheet.Document;

            var viewports = new FilteredElementCollector(doc, viewSheet.Id).OfClass(typeof(Viewport))
                                                                               .Cast<Viewport>().ToList();

            foreach (var viewport in viewports)
            {
                if (!(doc.GetElement(viewport.ViewId) is View view))
                    continue;

                // A view direction with Z within 1e-9 of zero looks sideways; a section looking
                // straight down has Z near ±1 and is rejected here.
                if (view is ViewSection elevView && Math.Abs(elevView.ViewDirection.Z) <= 1e-9)
                {
                    SketchableView_Revit skView = new SketchableView_Revit(elevView, spoolSheet.SpoolAssembly.Center);
                    SheetElementDefinition viewDef = ReadViewDefinition(viewSheet, sheetGrid, viewport);
                    BIMProViewElevation bpElevView = new BIMProViewElevation(skView, viewDef, viewport);
                    views.Add(bpElevView);
                }
            }

            return views;
        }

        /// <summary>
        /// Clears the contents of each schedule that the settings show, then re-fits every placed
        /// view on the sheet grid. Errors from this whole pass are logged once and reported as a
        /// scale failure.
        /// </summary>
        private void recalculateViewExtents(SpoolSheetSettings settings)
        {
            try
            {
                // Each schedule is reset only when its section is enabled and it was actually
                // created, so a BOM turned off in the settings keeps whatever it had.
                if (settings.ShowBom && BomSchedule != null && BomSchedule.ScheduleDefinition != null)
                {
                    BomSchedule.ScheduleDefinition.ResetContents();
                }

                if (settings.ShowBom && SecondBomSchedule != null && SecondBomSchedule.ScheduleDefinition != null)
                {
                    SecondBomSchedule.ScheduleDefinition.ResetContents();
                }

                if (settings.ShowBom && HangerBomSchedule != null && HangerBomSchedule.ScheduleDefinition != null)
                {
                    HangerBomSchedule.ScheduleDefinition.ResetContents();
                }

                if (settings.ShowCutList && CutListSchedule != null && CutListSchedule.ScheduleDefinition != null)
                {
                    CutListSchedule.ScheduleDefinition.ResetContents();
                }

                if (settings.ShowCutList && SecondCutListSchedule != null && SecondCutListSchedule.ScheduleDefinition != null)
                {
                    SecondCutListSchedule.ScheduleDefinition.ResetContents();
                }

                if (settings.ShowJointTracking && JointSchedule != null && JointSchedule.ScheduleDefinition != null)
                {
                    JointSchedule.ScheduleDefinition.ResetContents();
                }

                foreach (var iso in IsometricViews)
                {
                    var viewSetting = ViewCreationSettings.GetViewCreationSettingByView(settings, iso);
                    // A view with Custom placement and all four bounds set keeps the extents the
                    // user gave; if any of MinX, MaxX, MinY or MaxY is missing it is re-fitted
                    // like any other view.
                    if (viewSetting.Placement == SheetPositionType.Custom &&
                        viewSetting.MinX.HasValue && viewSetting.MaxX.HasValue &&
                        viewSetting.MinY.HasValue && viewSetting.MaxY.HasValue)
                    {
                        continue;
                    }
                    tryReCalculateExtents(iso);
                }

                foreach (var plan in PlanViews)
                {
                    var viewSetting = ViewCreationSettings.GetViewCreationSettingByView(settings, plan);
                    if (viewSetting.Placement == SheetPositionType.Custom &&
                        viewSetting.MinX.HasValue && viewSetting.MaxX.HasValue &&
                        viewSetting.MinY.HasValue && viewSetting.MaxY.HasValue)
                    {
                        continue;
                    }
                    tryReCalculateExtents(plan);
                }

                foreach (var elevation in ElevationViews)
                {
                    var viewSetting = ViewCreationSettings.GetViewCreationSettingByView(settings, elevation);
                    if (viewSetting.Placement == SheetPositionType.Custom &&
                        viewSetting.MinX.HasValue && viewSetting.MaxX.HasValue &&
                        viewSetting.MinY.HasValue && viewSetting.MaxY.HasValue)
                    {
                        continue;
                    }
                    tryReCalculateExtents(elevation);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to calculate scales");
            }
        }

        /// <summary>
        /// Asks the sheet grid to recompute the cells a view occupies. When the grid reports no
        /// space, the failure is logged and reported with the view name, and the view falls back to
        /// fixed cells instead of aborting the remaining views.
        /// </summary>
        private void tryReCalculateExtents(BIMProView view)
        {
            try
            {
                // Views without a definition are left untouched, so in the catch below the
                // definition is known to be non-null.
                if (view.Definition != null)
                {
                    SheetGrid.ReCalculateExtents(view.Definition);
                }
            }
            catch (BIMProSheetGrid.NotEnoughSpaceException notEnoughSpaceEx)
            {
                Log.Instance.Error(notEnoughSpaceEx);
                ErrorMessages.Add(notEnoughSpaceEx.Message + "\n" +
                                  "The following view will be placed in bottom left corner:" + "\n" +
                                  view.SketchableView.View.Name);
                // Fallback span runs from grid cell (0,0) to (6,6), which puts the view in the
                // bottom left corner as the message says.
                view.Definition.TopRightCell = SheetGrid[6, 6];
                view.Definition.BottomLeftCell = SheetGrid[0, 0];
            }
        }

        /// <summary>
        /// Moves each iso, plan and elevation viewport so its box outline falls inside the
        /// titleblock bounds.
        /// </summary>
        public void CleanUpTitleblockViewOverlaps(SpoolSheetSettings settings)
        {
            try
            {
                // Regenerating first lets viewport box outlines reflect changes made earlier in
                // the same transaction before they are measured.
                Sheet.Document.Regenerate();
                foreach (var iso in IsometricViews)
                {
                    cleanUpTitleblockViewOverlap(iso.Viewport, Titleblock);
                }
                foreach (var plan in PlanViews)
                {
                    cleanUpTitleblockViewOverlap(plan.Viewport, Titleblock);
                }
                foreach (var elevation in ElevationViews)
                {
                    cleanUpTitleblockViewOverlap(elevation.Viewport, Titleblock);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to clean up titleblock overlaps");
            }
        }

        /// <summary>
        /// Applies service or spool colors to each plan, elevation and isometric view whose setting
        /// asks for it. Service colors come from the saved color-services settings, limited to the
        /// services present in the spool; spool colors come from the spool settings, falling back
        /// to defaults when none are saved.
        /// </summary>
        public void ColorElements(SpoolSheetSettings settings)
        {
            try
            {
                var doc = Sheet.Document;

                // Distinct, non-blank service names of the spool's elements; elements without a
                // service do not add an entry.
                var lsServices = SpoolAssembly.SpoolElements.Select(p => p.GetServiceName()).Where(p => !string.IsNullOrWhiteSpace(p)).Distinct().ToList();

                var colorSelections = new List<ColorSelection>();
                var colorSelections_Spools = new List<ColorSelection>();

                var serviceHelper = new BradeLia.XMLSettings.SettingsXML<EvteRex.DataModels.Colors.ColorServicesSettings>(
                    BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation, null, null, true);

                // The form-data object is built from the helper and the spool's service names
                // before the service settings are read into selections below.
                new ColorServices_FormData_Revit(serviceHelper, lsServices);
                colorSelections.convertSettingToSelection(serviceHelper.XMLSettings.Settings);

                var spoolSettingsHelper = new BradeLia.XMLSettings.SettingsXML<EvteRex.DataModels.Colors.ColorSpoolsSettings>(
                    BradeLia.Revit.Application.RevitRunTime.SettingsFileLocation, null, null, true);

                // With no saved spool color settings, defaults are loaded so the BySpool coloring
                // still has selections to use.
                if (!spoolSettingsHelper.XMLSettings.Settings.Any())
                {
                    spoolSettingsHelper.XMLSettings.GetDefaultSettings();
                }

                colorSelections_Spools.convertSettingToSelection(spoolSettingsHelper.XMLSettings.Settings);

                var ids = SpoolAssembly.SpoolElements.Select(p => p.Element.Id)
                                                    .ToList();

                var assemblyId = SpoolAssembly.AssemblyId.New();
                // Each color controller receives this one-item list holding the assembly id.
                var assemblyAction = new List<ElementId>(new[] { assemblyId });

                foreach (var view in PlanViews)
                {
                    // Views without a resolved Revit view, and views set to Normal or NoColor, are
                    // left uncolored; only ByService and BySpool lead to a controller call.
                    if (view.SketchableView == null || view.SketchableView.View == null || view.Setting.ColorOption == ViewColorOptions.Normal || view.Setting.ColorOption == ViewColorOptions.NoColor)
                        continue;

                    if (view.Setting.ColorOption == ViewColorOptions.ByService)
                    {
                        var color_Controller = new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorServices, colorSelections, assemblyAction, view.View);
                        color_Controller.ApplyColor();
                    }
                    else if (view.Setting.ColorOption == ViewColorOptions.BySpool)
                    {
                        var color_Controller2 = new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorSpools, colorSelections_Spools, assemblyAction, view.View);
                        color_Controller2.ApplyColor();
                    }
                }

                foreach (var view in ElevationViews)
                {
                    if (view.SketchableView == null || view.SketchableView.View == null || view.Setting.ColorOption == ViewColorOptions.Normal || view.Setting.ColorOption == ViewColorOptions.NoColor)
                        continue;

                    if (view.Setting.ColorOption == ViewColorOptions.ByService)
                    {
                        var color_Controller = new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorServices, colorSelections, assemblyAction, view.View);
                        color_Controller.ApplyColor();
                    }
                    else if (view.Setting.ColorOption == ViewColorOptions.BySpool)
                    {
                        var color_Controller2 = new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorSpools, colorSelections_Spools, assemblyAction, view.View);
                        color_Controller2.ApplyColor();
                    }

                }

                foreach (var view in IsometricViews)
                {
                    if (view.SketchableView == null || view.SketchableView.View == null || view.Setting.ColorOption == ViewColorOptions.Normal || view.Setting.ColorOption == ViewColorOptions.NoColor)
                        continue;

                    if (view.Setting.ColorOption == ViewColorOptions.ByService)
                    {
                        var color_Controller = new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorServices, colorSelections, assemblyAction, view.View);
                        color_Controller.ApplyColor();
                    }
                    else if (view.Setting.ColorOption == ViewColorOptions.BySpool)
                    {
                        var color_Controller2 = new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorSpools, colorSelections_Spools, assemblyAction, view.View);
                        color_Controller2.ApplyColor();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Failed to Color Spool");
            }
        }

        /// <summary>
        /// Computes one translation that moves the viewport back inside the titleblock bounds,
        /// adding the corrections from each side that sticks out. Example: a 2D viewport whose top
        /// is at 1.2 under a titleblock top of 1.0 moves down 0.2; for a 3D view the vertical part
        /// is scaled by 0.425, giving 0.085.
        /// </summary>
        private void cleanUpTitleblockViewOverlap(Viewport viewport, FamilyInstanceSize titleblockSize)
        {
            var outline = viewport.GetBoxOutline();
            var yMultiplier = 1D;
            var xMultiplier = 1D;
            // Only 3D views get the reduced vertical factor; horizontal corrections always use the
            // full distance.
            if (viewport.Document.GetElement(viewport.ViewId) as View is View3D)
            {
                yMultiplier = 0.425;
            }
            XYZ translation = null;
            // If a viewport sticks out both above and below, the up and down moves are summed, so
            // the net shift is the difference between the two overhangs.
            if (outline.MaximumPoint.Y > titleblockSize.Bounds.Max.Y)
            {
                var moveY = Math.Abs(outline.MaximumPoint.Y - titleblockSize.Bounds.Max.Y);
                var yTranslation = new XYZ(0, -moveY * yMultiplier, 0);
                translation = translation == null ? yTranslation : translation.Add(yTranslation);
            }
            if (outline.MinimumPoint.Y < titleblockSize.Bounds.Min.Y)
            {
                var moveY = Math.Abs(outline.MinimumPoint.Y - titleblockSize.Bounds.Min.Y);
                var yTranslation = new XYZ(0, moveY * yMultiplier, 0);
                translation = translation == null ? yTranslation : translation.Add(yTranslation);
            }
            if (outline.MinimumPoint.X < titleblockSize.Bounds.Min.X)
            {
                var moveX = Math.Abs(outline.MinimumPoint.X - titleblockSize.Bounds.Min.X);
                var xTranslation = new XYZ(moveX * xMultiplier, 0, 0);
                translation = translation == null ? xTranslation : translation.Add(xTranslation);
            }
            if (outline.MaximumPoint.X > titleblockSize.Bounds.Max.X)
            {
                var moveX = Math.Abs(outline.MaximumPoint.X - titleblockSize.Bounds.Max.X);
                var xTranslation = new XYZ(-moveX * xMultiplier, 0, 0);
                translation = translation == null ? xTranslation : translation.Add(xTranslation);
            }
            // No move is made when the outline already lies inside the titleblock on all four
            // sides.
            if (translation != null)
            {
                viewport.Location.Move(translation);
            }
        }

        /// <summary>
        /// Decides from the spool's contents which bill-of-materials schedules to build: a hanger
        /// BOM, a main BOM and, when fabrication and non-fabrication parts are mixed, a second BOM.
        /// All are placed on this sheet and grid with their view templates.
        /// </summary>
        public void CreateBom(SpoolSheetSettings settings, ElementId bomViewTemplateId, ElementId hangerBomViewTemplateId, ElementId secondBomViewTemplateId)
        {
            try
            {
                if (FabProMaterials != null && FabProHangers != null)
                {
                    var doc = Sheet.Document;

                    // Cuts count toward the BOMs only when the cut list is hidden, since otherwise
                    // they go into their own schedule. The hanger check also passes when only
                    // hangers exist; the main BOM needs materials or counted cuts.
                    bool createHangerBom = FabProMaterials.Count > 0 || FabProHangers.Count > 0 || (!settings.ShowCutList && FabProCuts.Count > 0);
                    bool createBom = FabProMaterials.Count > 0 || (!settings.ShowCutList && FabProCuts.Count > 0);

                    if (createHangerBom)
                    {
                        bool createSecondBomTitle = false;
                        bool onlyHangers = false;
                        // singleElement stays true until a non-hanger element is seen; onlyHangers
                        // turns true as soon as any hanger is seen. Elements skipped below change
                        // none of the flags.
                        bool singleElement = true;
                        bool secondBomEmpty = true;
                        bool isEquip = true;
                        BuiltInCategory category = BuiltInCategory.INVALID;

                        bool showAccessories = false;

                        foreach (var element in SpoolAssembly.SpoolElements)
                        {
                            var elem = element.Element;

                            // Elements with one of these three category ids, or in Generic Models,
                            // are excluded from every decision in this loop.
                            if (elem.Category.Id.GetValue_Integer() == -2008214L ||
                                elem.Category.Id.GetValue_Integer() == -2008196L ||
                                elem.Category.Id.GetValue_Integer() == -2008210L ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_GenericModel)
                            {
                                continue;
                            }

                            if (elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationDuctwork ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationPipework)
                            {
                                // When several fabrication elements are present, the category of
                                // the last duct or pipe one seen wins.
                                category = (BuiltInCategory)elem.Category.Id.GetValue_Integer();
                            }


                            if (element.IsHanger) { onlyHangers = true; }
                            else { singleElement = false; }
                            if (elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationDuctwork ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationPipework ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationHangers)
                            {
                                // Any fabrication duct, pipe or hanger element asks for a second
                                // title; any element of another category marks the second BOM as
                                // having content.
                                createSecondBomTitle = true;
                            }
                            else
                            {
                                secondBomEmpty = false;
                            }

                            if (elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationPipework ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_PipeCurves ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_PipeFitting ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_PipeAccessory)
                            {
                                // Any pipe-related element clears isEquip, and the BOM receives
                                // the inverse, !isEquip.
                                isEquip = false;
                            }

                            if (elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationDuctwork ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_DuctAccessory ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_DuctFitting)
                            {
                                // Any duct-related element turns on the accessory section of the
                                // main BOM; the second BOM always passes false.
                                showAccessories = true;
                            }
                        }

                        // Example: fabrication pipework, one pipe accessory and one hanger give
                        // onlyHangers true, singleElement false, createSecondBomTitle true and
                        // secondBomEmpty false, so all three schedules are built.
                        if (onlyHangers)
                        {
                            HangerBomSchedule = new HangerBOMSchedule();
                            HangerBomSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, hangerBomViewTemplateId);
                        }

                        if (!singleElement && createBom)
                        {
                            BomSchedule = new BOMSchedule();
                            BomSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, createSecondBomTitle, false, category, !isEquip, showAccessories, bomViewTemplateId);
                            // The second BOM needs both a fabrication element (for the title) and
                            // a non-fabrication element (so it is not empty).
                            if (createSecondBomTitle && !secondBomEmpty)
                            {
                                SecondBomSchedule = new BOMSchedule();
                                SecondBomSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, createSecondBomTitle, true, category, !isEquip, false, secondBomViewTemplateId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create Bill of Materials");
            }
        }

        /// <summary>
        /// Builds the cut list when cuts exist and the settings show it, plus a second cut list
        /// when the cuts mix fabrication parts with other elements.
        /// </summary>
        public void CreateCutList(SpoolSheetSettings settings, ElementId cutListViewTemplateId, ElementId secondCutListViewTemplateId)
        {
            try
            {
                if (FabProCuts != null && FabProCuts.Count > 0)
                {
                    var doc = Sheet.Document;

                    if (FabProCuts.Count > 0 && settings.ShowCutList)
                    {
                        bool createSecondTitle = false;
                        bool singleElement = true;
                        BuiltInCategory category = BuiltInCategory.INVALID;

                        foreach (var element in FabProCuts.Select(p => p.BimProElement))
                        {
                            var elem = element.Element;

                            // The same category exclusions as in CreateBom apply: these elements
                            // set no flags.
                            if (elem.Category.Id.GetValue_Integer() == -2008214L ||
                            elem.Category.Id.GetValue_Integer() == -2008196L ||
                            elem.Category.Id.GetValue_Integer() == -2008210L ||
                            elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_GenericModel)
                            {
                                continue;
                            }

                            if (elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationDuctwork ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationPipework)
                            {
                                category = (BuiltInCategory)elem.Category.Id.GetValue_Integer();
                            }

                            if (elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationDuctwork ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationHangers ||
                                elem.Category.Id.GetValue_Integer() == (long)BuiltInCategory.OST_FabricationPipework)
                            {
                                // Fabrication duct, hanger or pipe cuts ask for the second title;
                                // the schedule category is the last fabrication duct or pipe
                                // category seen.
                                createSecondTitle = true;
                            }

                            // singleElement is cleared by any counted cut whose element is not a
                            // FabricationPart, which together with a second title leads to the
                            // second cut list.
                            if (!(elem is FabricationPart))
                            {
                                singleElement = false;
                            }
                        }

                        CutListSchedule = new CutListSchedule();
                        CutListSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, createSecondTitle, false, category, cutListViewTemplateId);
                        if (createSecondTitle && !singleElement)
                        {
                            SecondCutListSchedule = new CutListSchedule();
                            SecondCutListSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, createSecondTitle, true, category, secondCutListViewTemplateId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create Cut List");
            }
        }

        /// <summary>
        /// Builds the joint tracking schedule only when at least one item is a joint on a non-duct
        /// element that is either a weld, or any joint when the settings do not restrict joints to
        /// welds.
        /// </summary>
        public void CreateJointTracking(SpoolSheetSettings settings, ElementId viewTemplateId)
        {
            try
            {
                if (FabProJoints != null && FabProJoints.Count > 0)
                {
                    var doc = Sheet.Document;

                    if (FabProJoints.Where(p => p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint &&
                                                (p.BimProElement.IsWeld == true ||
                                                    p.BimProElement.IsWeld == false && !settings.JointsOnlyShowWelds) &&
                                                p.BimProElement.MepType != MepType.Duct).ToList().Count > 0)
                    {
                        JointSchedule = new JointSchedule();
                        JointSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, viewTemplateId);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create Joint Tracking");
            }
        }

        /// <summary>
        /// Creates one assembly schedule per configured entry that has a non-blank view template
        /// name matching an existing schedule template and a valid name, then places them all on
        /// the sheet. Unlike the other builders it has no catch, so Revit errors reach the caller.
        /// </summary>
        public void CreateOtherSchedules(Document _doc, SpoolSheetSettings settings, AssemblyInstance assembly)
        {
            var viewScheduleTemplates = _doc.GetViewScheduleTemplates();
            var otherScheduleSettings = settings.OtherTabSettings.OtherScheduleDefinitions;
            var newSchedules = new List<ViewSchedule>();
            foreach (var setting in otherScheduleSettings)
            {
                // Template names are matched with exact, case-sensitive Equals; an entry whose
                // template is not found is skipped silently.
                if (setting.ViewTemplateName == null || String.IsNullOrWhiteSpace(setting.ViewTemplateName) ||
                    setting.Name.IsInvalid() ||
                    !viewScheduleTemplates.Any(x => x.Name.Equals(setting.ViewTemplateName)))
                    continue;

                // The setting is handed to addOtherSchedules before its schedule is created, so a
                // later failure in creation still leaves the entry added.
                addOtherSchedules(setting);

                var viewScheduleTemplate = viewScheduleTemplates.FirstOrDefault(x => x.Name.Equals(setting.ViewTemplateName));
                // A ScheduleType of -1 creates a part list; any other value is cast to a built-in
                // category and used for a single-category schedule.
                var schedule = setting.ScheduleType.Equals(-1) ? AssemblyViewUtils.CreatePartList(_doc, assembly.Id, viewScheduleTemplate.Id, setting.IsAssigned) :
                                                                 AssemblyViewUtils.CreateSingleCategorySchedule(_doc, assembly.Id, new ElementId((BuiltInCategory)setting.ScheduleType), viewScheduleTemplate.Id, setting.IsAssigned);
                schedule.Name = setting.Name;
                schedule.SetScheduleTitleRowHeight(0.064);
                newSchedules.Add(schedule);
            }

            // Placement runs after all schedules are created, each at the sheet position chosen
            // from its settings.
            if (newSchedules != null && newSchedules.Any())
            {
                foreach (var schedule in newSchedules)
                {
                    SheetPositionType sheetPosition = GetSheetPosition(schedule, settings);
                    PlaceScheduleOnSheet(_doc, schedule, sheetPosition, Sheet, SheetGrid);
                }
            }
        }

        #endregion Public Methods
    }
}
