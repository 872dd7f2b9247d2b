/*
 * Builds and tidies the content of a spool sheet. It wraps the sheet's 3D viewports and
 * horizontally looking section viewports as isometric and elevation views. It creates the
 * bill-of-materials, cut-list and joint schedules from the spool's parts, recalculates grid
 * extents, pulls viewports back inside the titleblock and applies service or spool coloring to
 * each view. The steps share the instance's Sheet, SheetGrid, SpoolAssembly, view lists and
 * schedule properties, so views and schedules must exist before recalculation, cleanup or coloring
 * can act on them. Each public step catches its own exceptions, logs them and appends a short
 * message to ErrorMessages, so one failing step does not stop the rest.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Revit.Application;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using ZalraVel;
using ZalraVel.Data;
using EvteRex.DataModels.Colors;
using Revit_Core.Application;
using Revit_Core.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;
using ViewFrames.Sheets;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Wraps every 3D viewport on the sheet as an isometric view. The sheet-scoped collector
        /// returns only viewports placed on this sheet. Each view is built with the spool
        /// assembly's center and a definition read from the sheet grid. Viewports showing any other
        /// kind of view are skipped, so a sheet without 3D views yields an empty list, never null.
        /// </summary>
        public static List<BIMProViewIsometric> ReadIsoViews(ViewSheet viewSheet, BIMProSheetGrid sheetGrid, SpoolSheet spoolSheet)
        {
            List<BIMProViewIsometric> viewports = new List<BIMProViewIsometric>();
            Document doc = viewSheet.Document;

            foreach (Viewport vp in new FilteredElementCollector(doc, viewSheet.Id)
                .OfClass(typeof(Viewport)).Cast<Viewport>().ToList())
            {
                // The cast yields null for non-3D views, which the next check filters out.
                View3D view = doc.GetElement(vp.ViewId) as View as View3D;

                if (view != null)
                {
                    var sketchableView = new SketchableView_Revit(view, spoolSheet.SpoolAssembly.Center);
                    var definition = ReadViewDefinition(viewSheet, sheetGrid, vp);
                    BIMProViewIsometric bimProview = new BIMProViewIsometric(sketchableView, definition, vp);
                    viewports.Add(bimProview);
                }
            }
            return viewports;
        }

        /// <summary>
        /// Replaces ElevationViews with a freshly read list rather than appending, so calling it
        /// twice does not duplicate views.
        /// </summary>
        public void ReadElevViewport()
        {
            ElevationViews = ReadElevViews(Sheet, SheetGrid, this);
        }

        /// <summary>
        /// Same walk as ReadIsoViews, but it keeps only section views whose view direction has no
        /// vertical component. Sections looking up or down are skipped, and so are 3D and plan
        /// views, because the cast to ViewSection fails for them.
        /// </summary>
        public static List<BIMProViewElevation> ReadElevViews(ViewSheet viewSheet, BIMProSheetGrid sheetGrid, SpoolSheet spoolSheet)
        {
            List<BIMProViewElevation> viewports = new List<BIMProViewElevation>();
            Document doc = viewSheet.Document;

            foreach (Viewport vp in new FilteredElementCollector(doc, viewSheet.Id)
                .OfClass(typeof(Viewport)).Cast<Viewport>().ToList())
            {
                ViewSection view = doc.GetElement(vp.ViewId) as View as ViewSection;
                // The 1e-9 tolerance allows for floating-point noise. A direction of (0, 1, 0)
                // passes, while (0, 0.2, 0.98) is rejected.
                if (view != null && Math.Abs(view.ViewDirection.Z) <= 0.000000001)
                {
                    var sketchableView = new SketchableView_Revit(view, spoolSheet.SpoolAssembly.Center);
                    var definition = ReadViewDefinition(viewSheet, sheetGrid, vp);
                    BIMProViewElevation bimProview = new BIMProViewElevation(sketchableView, definition, vp);
                    viewports.Add(bimProview);
                }
            }
            return viewports;
        }

        /// <summary>
        /// Resets the contents of each existing schedule whose matching setting is on: ShowBom
        /// covers all three BOM schedules, ShowCutList both cut lists, and ShowJointTracking the
        /// joint schedule. It then asks the sheet grid to recompute extents for every isometric,
        /// plan and elevation view. All schedules are reset before any view extents are
        /// recalculated. An exception anywhere ends the whole pass and adds a single message.
        /// </summary>
        private void recalculateViewExtents(SpoolSheetSettings settings)
        {
            try
            {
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

                foreach (BIMProViewIsometric viewPort in IsometricViews)
                {
                    var setting = ViewCreationSettings.GetViewCreationSettingByView(settings, viewPort);
                    // A Custom placement with all four bounds given is a fixed rectangle, so the
                    // grid must not recompute it. A Custom setting missing any bound still goes
                    // through recalculation.
                    if (setting.Placement == SheetPositionType.Custom && setting.MinX.HasValue
                        && setting.MaxX.HasValue && setting.MinY.HasValue && setting.MaxY.HasValue)
                        continue;

                    tryReCalculateExtents(viewPort);
                }

                foreach (BIMProViewPlan viewPort in PlanViews)
                {
                    var setting = ViewCreationSettings.GetViewCreationSettingByView(settings, viewPort);
                    if (setting.Placement == SheetPositionType.Custom && setting.MinX.HasValue
                        && setting.MaxX.HasValue && setting.MinY.HasValue && setting.MaxY.HasValue)
                        continue;

                    tryReCalculateExtents(viewPort);
                }

                foreach (BIMProViewElevation viewPort in ElevationViews)
                {
                    var setting = ViewCreationSettings.GetViewCreationSettingByView(settings, viewPort);
                    if (setting.Placement == SheetPositionType.Custom && setting.MinX.HasValue
                        && setting.MaxX.HasValue && setting.MinY.HasValue && setting.MaxY.HasValue)
                        continue;

                    tryReCalculateExtents(viewPort);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to calculate scales");
            }
        }

        /// <summary>
        /// Returns how far the furthest fully bounded Custom view rectangle reaches beyond the
        /// titleblock on any side, or 0 if none reaches out. Each titleblock bound comes from the
        /// explicit setting if present, else from TitleblockSize's bounds, else 0. Example:
        /// titleblock X from 0 to 3, a custom view with MinX -0.2 and MaxX 1 gives 0 - (-0.2) =
        /// 0.2. Rectangles lying inside give negative candidates, which the 0 start value ignores.
        /// </summary>
        private static double calculateTitleblockOffset(SpoolSheetSettings settings)
        {
            var min_x = settings.TitleblockMinX ?? settings.TitleblockSize?.Bounds?.Min?.X ?? default(double);
            var max_x = settings.TitleblockMaxX ?? settings.TitleblockSize?.Bounds?.Max?.X ?? default(double);
            var min_y = settings.TitleblockMinY ?? settings.TitleblockSize?.Bounds?.Min?.Y ?? default(double);
            var max_y = settings.TitleblockMaxY ?? settings.TitleblockSize?.Bounds?.Max?.Y ?? default(double);

            // Isometric, plan and elevation settings are combined into one sequence, and only
            // Custom placements with all four bounds survive the filter.
            var viewsSettings = settings.IsometricViewSettings.Cast<ViewCreationSettings>().Concat(settings.PlanViewSettings).Concat(settings.ElevationViewSettings)
                .Where(s => s.Placement == SheetPositionType.Custom && s.MinX.HasValue && s.MaxX.HasValue && s.MinY.HasValue && s.MaxY.HasValue);

            double maxDistance = 0d;
            foreach (var s in viewsSettings)
            {
                maxDistance = Math.Max(maxDistance, min_x - s.MinX.Value);
                maxDistance = Math.Max(maxDistance, s.MaxX.Value - max_x);
                maxDistance = Math.Max(maxDistance, min_y - s.MinY.Value);
                maxDistance = Math.Max(maxDistance, s.MaxY.Value - max_y);
            }
            return maxDistance;
        }

        /// <summary>
        /// Returns the center of a fully bounded Custom rectangle, for example MinX 0.1 and MaxX
        /// 0.5 give X 0.3. It returns null for a null setting, any other placement, or a missing
        /// bound, so callers can fall back to other placement.
        /// </summary>
        private static XYZ getCustomInsertionPoint(ViewCreationSettings setting)
        {
            if (setting == null || setting.Placement != SheetPositionType.Custom)
                return null;
            if (!setting.MinX.HasValue || !setting.MaxX.HasValue || !setting.MinY.HasValue || !setting.MaxY.HasValue)
                return null;
            return new XYZ((setting.MinX.Value + setting.MaxX.Value) / 2, (setting.MinY.Value + setting.MaxY.Value) / 2, 0);
        }

        /// <summary>
        /// Places views side by side along a row at boneyardY. The returned X is the view's center,
        /// and boneyardNextX is advanced past the view's right edge plus a gap of 1/12, which is
        /// one inch because Revit's internal length unit is the foot. Example: with boneyardNextX 0
        /// and an outline width of 0.5, the result is X 0.25 and boneyardNextX becomes about 0.583.
        /// The caller must pass the same variable for each view in a row.
        /// </summary>
        private XYZ getBoneyardInsertionPoint(View view, double boneyardY, ref double boneyardNextX)
        {
            var halfWidth = (view.Outline.Max.U - view.Outline.Min.U) / 2;
            var x = boneyardNextX + halfWidth;
            boneyardNextX = x + halfWidth + (1.0 / 12);
            return new XYZ(x, boneyardY, 0);
        }

        /// <summary>
        /// Grid recalculation runs only when the view has a definition. If the grid reports too
        /// little space, the error is logged and a message naming the view is recorded. The
        /// definition is then stretched from the titleblock's left and bottom cells to its right
        /// and top cells instead of failing the sheet. Inside the catch, Definition is never null,
        /// because the exception can only come from the guarded call.
        /// </summary>
        private void tryReCalculateExtents(BIMProView view)
        {
            try
            {
                if (view.Definition != null)
                {
                    this.SheetGrid.ReCalculateExtents(view.Definition);
                }
            }
            catch (BIMProSheetGrid.NotEnoughSpaceException ex)
            {
                Log.Instance.Error(ex);
                this.ErrorMessages.Add(ex.Message + "\nThe following view will be placed in bottom left corner:\n" + view.SketchableView.View.Name);
                view.Definition.TopRightCell = this.SheetGrid[SheetGrid.TitleBlockColumnRight, SheetGrid.TitleBlockRowTop];
                view.Definition.BottomLeftCell = this.SheetGrid[SheetGrid.TitleBlockColumnLeft, SheetGrid.TitleBlockRowBottom];
            }
        }

        /// <summary>
        /// Regenerates the document first so the viewport outlines read afterwards reflect any
        /// pending moves. It then shifts each view back inside the titleblock bounds. Views with a
        /// Custom or Boneyard placement are left where they are. A view with no setting compares
        /// null against both values and is therefore cleaned up.
        /// </summary>
        public void CleanUpTitleblockViewOverlaps(SpoolSheetSettings settings)
        {
            try
            {
                Sheet.Document.Regenerate();
                foreach (BIMProViewIsometric v in IsometricViews)
                {
                    if ((v.Setting?.Placement != SheetPositionType.Custom)
                        && v.Setting?.Placement != SheetPositionType.Boneyard)
                        cleanUpTitleblockViewOverlap(v.Viewport, Titleblock);
                }
                foreach (BIMProViewPlan v in PlanViews)
                {
                    if ((v.Setting?.Placement != SheetPositionType.Custom)
                        && v.Setting?.Placement != SheetPositionType.Boneyard)
                        cleanUpTitleblockViewOverlap(v.Viewport, Titleblock);
                }
                foreach (BIMProViewElevation v in ElevationViews)
                {
                    if ((v.Setting?.Placement != SheetPositionType.Custom)
                        && v.Setting?.Placement != SheetPositionType.Boneyard)
                        cleanUpTitleblockViewOverlap(v.Viewport, Titleblock);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                this.ErrorMessages.Add("Unable to clean up titleblock overlaps");
            }
        }

        /// <summary>
        /// Applies per-view coloring to the spool assembly. Service colorings come from the
        /// settings file, given the distinct non-blank service names of the spool's elements. Spool
        /// colorings come from the settings file too, falling back to the defaults when it holds
        /// none. Each view then uses its ColorOption: ByService and BySpool run the matching
        /// controller on that view, and anything else leaves it uncolored. A view with no setting
        /// counts as None.
        /// </summary>
        public void ColorElements(SpoolSheetSettings settings)
        {
            try
            {
                Document doc = Sheet.Document;

                List<string> serviceNames = SpoolAssembly.SpoolElements
                    .Select(p => p.GetServiceName())
                    .Where(p => !string.IsNullOrWhiteSpace(p))
                    .Distinct()
                    .ToList();

                List<ColorSelection> serviceColorings = new List<ColorSelection>();
                var serviceColorSettings = new SettingsXML<ColorServicesSettings>(RevitRunTime.SettingsFileLocation, null, null, true);
                // The constructed instance is not stored; only serviceColorSettings is read
                // afterwards.
                new ColorServices_FormData_Revit(serviceColorSettings, serviceNames);
                serviceColorings.convertSettingToSelection(serviceColorSettings.XMLSettings.Settings);

                List<ColorSelection> spoolColorings = new List<ColorSelection>();
                var spoolColorSettings = new SettingsXML<ColorSpoolsSettings>(RevitRunTime.SettingsFileLocation, null, null, true);
                if (spoolColorSettings.XMLSettings.Settings.Any() == false)
                {
                    spoolColorSettings.XMLSettings.GetDefaultSettings();
                }
                spoolColorings.convertSettingToSelection(spoolColorSettings.XMLSettings.Settings);

                // The controller is given only the assembly's id, not its individual elements.
                List<ElementId> elementIds = new List<ElementId> { ElementIdUtils.New(SpoolAssembly.AssemblyId) };

                foreach (BIMProView view in Views)
                {
                    if (view.SketchableView?.View != null)
                    {
                        switch (view.ViewSetting?.ColorOption ?? ViewColorOptions.None)
                        {
                            case ViewColorOptions.None:
                            case ViewColorOptions.NoColor:
                                break;
                            case ViewColorOptions.ByService:
                                new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorServices, serviceColorings, elementIds, view.SketchableView.View).ApplyColor();
                                break;
                            case ViewColorOptions.BySpool:
                                new Color_Controller_Revit(_uiDoc, ColorCommand.SpoolSheetColorSpools, spoolColorings, elementIds, view.SketchableView.View).ApplyColor();
                                break;
                            default:
                                break;
                        }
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
        /// Builds one move vector from the overflow on each side of the titleblock bounds and moves
        /// the viewport once. Example: an outline top at Y 2.1 against a titleblock top at 2.0
        /// moves the viewport by -0.1, or by -0.0425 for a 3D view. If the outline overflows both
        /// top and bottom, the two Y corrections add and partly cancel. With no overflow the vector
        /// stays null and nothing moves.
        /// </summary>
        private void cleanUpTitleblockViewOverlap(Viewport viewport, FamilyInstanceSize titleblockSize)
        {
            Outline outline = viewport.GetBoxOutline();

            double zModifier = 1;
            double xModifier = 1;

            if (viewport.Document.GetElement(viewport.ViewId) as View as View3D != null)
            {
                // For 3D views the vertical correction is scaled to 0.425 of the overflow, while
                // horizontal corrections always use the full amount.
                zModifier = .425;
            }

            XYZ vector = null;
            if (outline.MaximumPoint.Y > titleblockSize.Bounds.Max.Y)
            {
                double distance = Math.Abs(outline.MaximumPoint.Y - titleblockSize.Bounds.Max.Y);
                XYZ v = new XYZ(0, -distance * zModifier, 0);
                if (vector == null)
                {
                    vector = v;
                }
                else
                {
                    vector = vector.Add(v);
                }
            }

            if (outline.MinimumPoint.Y < titleblockSize.Bounds.Min.Y)
            {
                double distance = Math.Abs(outline.MinimumPoint.Y - titleblockSize.Bounds.Min.Y);
                XYZ v = new XYZ(0, distance * zModifier, 0);
                if (vector == null)
                {
                    vector = v;
                }
                else
                {
                    vector = vector.Add(v);
                }
            }

            if (outline.MinimumPoint.X < titleblockSize.Bounds.Min.X)
            {
                XYZ v = new XYZ(Math.Abs(outline.MinimumPoint.X - titleblockSize.Bounds.Min.X) * xModifier, 0, 0);
                if (vector == null)
                {
                    vector = v;
                }
                else
                {
                    vector = vector.Add(v);
                }
            }

            if (outline.MaximumPoint.X > titleblockSize.Bounds.Max.X)
            {
                XYZ v = new XYZ(-Math.Abs(outline.MaximumPoint.X - titleblockSize.Bounds.Max.X) * xModifier, 0, 0);
                if (vector == null)
                {
                    vector = v;
                }
                else
                {
                    vector = vector.Add(v);
                }
            }

            if (vector != null)
            {
                viewport.Location.Move(vector);
            }
        }

        /// <summary>
        /// Creates up to three BOM schedules on the sheet. Nothing happens unless both
        /// FabProMaterials and FabProHangers are non-null. Hangers count towards hasMaterials, but
        /// only materials count towards showMaterials. When the cut list is hidden, cuts are
        /// counted in both so they go into the BOM instead. The flags gathered from the spool
        /// elements then decide which schedules are built and with which options.
        /// </summary>
        public void CreateBom(SpoolSheetSettings settings, ElementId bomViewTemplateId, ElementId hangerBomViewTemplateId, ElementId secondBomViewTemplateId)
        {
            try
            {
                if (FabProMaterials != null && FabProHangers != null)
                {
                    Document doc = Sheet.Document;

                    bool hasMaterials = FabProMaterials.Count > 0 || FabProHangers.Count > 0 || (!settings.ShowCutList && FabProCuts.Count > 0);
                    bool showMaterials = FabProMaterials.Count > 0 || (!settings.ShowCutList && FabProCuts.Count > 0);

                    if (hasMaterials)
                    {

                        bool hasMappedHangers = false;
                        bool hasFabricatedHangers = false;
                        bool allElementsAreFabricatedHangers = true;
                        bool allElementsAreFabricated = true;
                        bool includeFittingAngles = true;
                        bool onlyMepParts = false;

                        BuiltInCategory ourCategory = BuiltInCategory.INVALID;
                        // Elements in the four categories skipped first leave every flag
                        // untouched. ourCategory ends as the category of the last element in
                        // either of the two listed categories, or INVALID if there is none.
                        foreach (BIMProElement_Revit element in SpoolAssembly.SpoolElements)
                        {
                            Autodesk.Revit.DB.Element sourceElement = element.Element;

                            if (sourceElement.Category.Id.GetValue_Integer() == -2008214)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2008196)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2008210)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2000151)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2008193 || sourceElement.Category.Id.GetValue_Integer() == -2008208)
                                ourCategory = (BuiltInCategory)sourceElement.Category.Id.GetValue_Integer();

                            // if element is hanger, set flag to ensure that the hanger BOM will be created
                            if (element.IsHanger)
                                hasMappedHangers = true;
                            else
                                allElementsAreFabricatedHangers = false;

                            // hasFabricatedHangers becomes true if any element falls in these
                            // three categories, and allElementsAreFabricated stays true only if
                            // every element does.
                            if (sourceElement.Category.Id.GetValue_Integer() == -2008193 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008208 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008203)
                                hasFabricatedHangers = true;
                            else
                                allElementsAreFabricated = false;

                            // Any element in one of these four categories turns fitting angles
                            // off; the value is passed negated to the schedule.
                            if (sourceElement.Category.Id.GetValue_Integer() == -2008208 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008044 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008049 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008055)
                                includeFittingAngles = false;

                            // Any single element in these three categories sets onlyMepParts; it
                            // is not reset by other elements.
                            if (sourceElement.Category.Id.GetValue_Integer() == -2008193 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008016 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008010)
                                onlyMepParts = true;
                        }

                        // The hanger BOM depends only on IsHanger, so it is created even when the
                        // main BOM is not.
                        if (hasMappedHangers)
                        {
                            // if there are any mapped hangers, then create a seperate BOM
                            HangerBomSchedule = new HangerBOMSchedule();
                            HangerBomSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly,
                                                             hangerBomViewTemplateId);
                        }

                        // allElementsAreFabricatedHangers stays true when every considered element
                        // is a hanger, or when every element was skipped. In either case no main
                        // BOM is made.
                        if (!allElementsAreFabricatedHangers && showMaterials)
                        {
                            BomSchedule = new BOMSchedule();
                            BomSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, hasFabricatedHangers, false,
                                    ourCategory, !includeFittingAngles, onlyMepParts, bomViewTemplateId);

                            // A second BOM is made only for a mix: some elements in the
                            // fabricated-hanger categories and some outside them. It gets true as
                            // the second-schedule flag, onlyMepParts forced to false, and its own
                            // view template.
                            if (hasFabricatedHangers && !allElementsAreFabricated)
                            {
                                SecondBomSchedule = new BOMSchedule();
                                SecondBomSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, hasFabricatedHangers, true,
                                        ourCategory, !includeFittingAngles, false, secondBomViewTemplateId);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);

                this.ErrorMessages.Add("Unable to create Bill of Materials");
            }
        }

        /// <summary>
        /// Creates the cut-list schedule, and a second one if needed, but only when there are cuts
        /// and ShowCutList is on. Flags are gathered from each cut's element the same way as for
        /// the BOM. Here allElementsAreFabricated tests the element's type (FabricationPart) rather
        /// than its category.
        /// </summary>
        public void CreateCutList(SpoolSheetSettings settings, ElementId cutListViewTemplateId, ElementId secondCutListViewTemplateId)
        {
            try
            {
                if (FabProCuts != null && FabProCuts.Count > 0)
                {
                    Document doc = Sheet.Document;

                    if (FabProCuts.Count > 0 && settings.ShowCutList)
                    {
                        bool hasFittingAngles = false;
                        bool allElementsAreFabricated = true;
                        BuiltInCategory ourCategory = BuiltInCategory.INVALID;

                        foreach (BIMProElement_Revit element in FabProCuts.Select(p => p.BimProElement))
                        {
                            Autodesk.Revit.DB.Element sourceElement = element.Element;

                            //skip categories we don't want in cutlist
                            if (sourceElement.Category.Id.GetValue_Integer() == -2008214)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2008196)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2008210)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2000151)
                                continue;
                            else if (sourceElement.Category.Id.GetValue_Integer() == -2008193 || sourceElement.Category.Id.GetValue_Integer() == -2008208)
                                ourCategory = (BuiltInCategory)sourceElement.Category.Id.GetValue_Integer();

                            // Any element in these three categories sets hasFittingAngles, which
                            // is passed to both cut lists.
                            if (sourceElement.Category.Id.GetValue_Integer() == -2008193 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008203 ||
                                sourceElement.Category.Id.GetValue_Integer() == -2008208)
                                hasFittingAngles = true;

                            if (!(element.Element is Autodesk.Revit.DB.FabricationPart))
                                allElementsAreFabricated = false;
                        }

                        // put cutlist on sheet
                        CutListSchedule = new CutListSchedule();
                        CutListSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, hasFittingAngles, false,
                            ourCategory, cutListViewTemplateId);

                        // The second cut list appears only when fitting angles are present and at
                        // least one non-skipped element is not a FabricationPart.
                        if (hasFittingAngles && !allElementsAreFabricated)
                        {
                            SecondCutListSchedule = new CutListSchedule();
                            SecondCutListSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, hasFittingAngles, true,
                                ourCategory, secondCutListViewTemplateId);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);

                this.ErrorMessages.Add("Unable to create Cut List");
            }
        }

        /// <summary>
        /// Creates the joint schedule only if at least one item is a Joint on a non-duct element
        /// and is either a weld or allowed by JointsOnlyShowWelds being off. The filter only gates
        /// creation; the filtered list is not passed to the schedule. Example: with
        /// JointsOnlyShowWelds on and only non-weld pipe joints, no schedule is made.
        /// </summary>
        public void CreateJointTracking(SpoolSheetSettings settings, ElementId viewTemplateId)
        {
            try
            {
                if (FabProJoints != null && FabProJoints.Count > 0)
                {
                    Document doc = Sheet.Document;

                    // The condition reduces to IsWeld or not JointsOnlyShowWelds, so turning the
                    // setting off admits every non-duct joint.
                    if (FabProJoints.Where(p => p.ObjectType == ObjectType.Joint
                        && (p.BimProElement.IsWeld || (!p.BimProElement.IsWeld && !settings.JointsOnlyShowWelds))
                        && p.BimProElement.MepType != MepType.Duct).ToList().Count > 0)
                    {
                        JointSchedule = new JointSchedule();
                        JointSchedule.CreateSchedule(doc, settings, Sheet, SheetGrid, SpoolAssembly.Assembly, viewTemplateId);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);

                this.ErrorMessages.Add("Unable to create Joint Tracking");
            }
        }
    }
}
