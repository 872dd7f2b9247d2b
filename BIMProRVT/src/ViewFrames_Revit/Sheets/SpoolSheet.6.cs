/*
 * Builds the isometric and plan assembly views for one spool sheet, places them as viewports, and
 * reads plan viewports back off an existing sheet. Each create method deletes or creates a Revit
 * view and sets its template, categories, worksets and orientation. It then wraps the view with
 * its sheet-grid definition into a BIMPro view object. CreateViewports consumes the three view
 * lists and needs Sheet, Titleblock and the lists to be set first. Every failure is logged and
 * reduced to one entry in ErrorMessages, so callers get null or a partial result rather than an
 * exception.
 */
using Autodesk.Revit.DB;
using ObroLix.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.Spools;
using BradeLia;
using BradeLia.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames.Sheets;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        /// <summary>
        /// Every method takes its Document from this sheet. CreateViewports returns at once when it
        /// is null; the other methods would throw, and the create methods report that through
        /// ErrorMessages.
        /// </summary>
        internal ViewSheet Sheet { get; set; }

        /// <summary>
        /// Supplies the assembly element, its name for view naming and its Center for each
        /// SketchableView_Revit. ReadPlanViews reads it through the spoolSheet argument.
        /// </summary>
        internal SpoolAssembly SpoolAssembly { get; set; }

        /// <summary>
        /// Its Bounds.Min.X is the starting x that CreateViewports passes by ref into boneyard
        /// placement.
        /// </summary>
        public FamilyInstanceSize Titleblock { get; set; }

        internal BIMProSheetGrid SheetGrid { get; set; }

        /// <summary>
        /// PlanViews, ElevationViews and IsometricViews are all scanned by CreateViewports, so each
        /// must be non-null or the height scan throws and no viewport is placed.
        /// </summary>
        internal List<BIMProViewPlan> PlanViews { get; set; }

        internal List<BIMProViewElevation> ElevationViews { get; set; }

        internal List<BIMProViewIsometric> IsometricViews { get; set; }

        /// <summary>
        /// Expression-bodied, so GetBimProViews runs again on every read and nothing is cached.
        /// </summary>
        internal IEnumerable<BIMProView> Views => GetBimProViews();


        /// <summary>
        /// Receives one short message per failed step from the catch blocks here, so it must be
        /// non-null before any of them run.
        /// </summary>
        public List<string> ErrorMessages { get; set; }

        #region Internal Methods

        /// <summary>
        /// Returns null when any step throws, after logging and adding a message. It replaces an
        /// existing same-named 3D view, picks a view source by HasDimensions, sets template
        /// handling and orientation, then places the view in the sheet grid.
        /// </summary>
        private BIMProViewIsometric createIsoView(ViewCreationIsometricSetting setting, bool hideInsulation)
        {
            BIMProViewIsometric BP_Iso = null;
            try
            {
                Document document = Sheet.Document;

                // Categories hidden later, only when the view is not governed by an assigned
                // template. hideInsulation adds six more.
                List<BuiltInCategory> catsToHidden = new List<BuiltInCategory>() {
                    (BuiltInCategory)(-2000278),
                    (BuiltInCategory)(-2000200),
                    (BuiltInCategory)(-2000711),
                    BuiltInCategory.OST_Site
                };
                if (hideInsulation)
                {
                    catsToHidden.Add((BuiltInCategory)(-2008198));
                    catsToHidden.Add((BuiltInCategory)(-2008220));
                    catsToHidden.Add((BuiltInCategory)(-2008221));
                    catsToHidden.Add(BuiltInCategory.OST_DuctInsulations);
                    catsToHidden.Add(BuiltInCategory.OST_DuctLinings);
                    catsToHidden.Add(BuiltInCategory.OST_PipeInsulations);

                }
                // Worksets are collected before any view changes so each can be forced visible in
                // the new view.
                var worksetList = new FilteredWorksetCollector(document).ToList();

                // Removes any 3D view named as the assembly name, a space and the title suffix.
                // The regeneration commits the deletion before a new view is created.
                View3D view = new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>().ToList().FirstOrDefault(p => p.Name == SpoolAssembly.Assembly.Name + " " + setting.TitleSuffix);
                if (view != null)
                {
                    document.Delete(view.Id);
                    document.Regenerate();
                }

                View3D orthoView3D = null;
                // Template lookup by name ignores case. When no view matches, InvalidElementId
                // stands in for "no template" in every branch below.
                var templateView = new FilteredElementCollector(document).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().ToList().FirstOrDefault(p => p.Name.Equals(setting.ViewTemplateName, StringComparison.InvariantCultureIgnoreCase))?.Id;
                if (templateView == null)
                {
                    templateView = ElementId.InvalidElementId;
                }
                // With dimensions the view comes from CreateMockAssemblyView3D, which gets the
                // template and flag itself. The three-way template handling below applies only to
                // the plain orthographic view.
                if (setting.HasDimensions)
                {
                    orthoView3D = SpoolHelpers_Revit.CreateMockAssemblyView3D(SpoolAssembly, setting.HasContinuationTexts, templateView, setting.ApplyViewTemplate);
                }
                else
                {
                    orthoView3D = AssemblyViewUtils.Create3DOrthographic(document, SpoolAssembly.Assembly.Id);

                    // Clears whatever template the assembly view came with, so the choice below
                    // starts from no template.
                    if (orthoView3D.ViewTemplateId != ElementId.InvalidElementId)
                    {
                        orthoView3D.ViewTemplateId = ElementId.InvalidElementId;
                    }

                    // Applying copies the template's settings once without binding the view to it.
                    // Annotation visibility is then restored on top.
                    if (templateView != ElementId.InvalidElementId && setting.ApplyViewTemplate)
                    {
                        Autodesk.Revit.DB.View useTempView = document.GetElement(templateView) as Autodesk.Revit.DB.View;
                        if (useTempView != null)
                        {
                            orthoView3D.ApplyViewTemplateParameters(useTempView);
                        }
                        // The copied settings may hide annotation. Annotation categories, text
                        // notes, dimensions and the category cast from its number are made visible
                        // again so markings on the iso still show.
                        orthoView3D.AreAnnotationCategoriesHidden = false;
                        orthoView3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_TextNotes), false);
                        orthoView3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Dimensions), false);
                        orthoView3D.SetCategoryHidden(new ElementId((BuiltInCategory)(-2005022)), false);
                    }
                    else if (templateView != ElementId.InvalidElementId && !setting.ApplyViewTemplate)
                    {
                        // Assigning the id binds the view to the template, which then controls it.
                        // The override block further down is skipped for this case.
                        orthoView3D.ViewTemplateId = templateView;
                    }
                    else if (templateView == ElementId.InvalidElementId)
                    {
                        // With no template, every filter already on the view is made visible and
                        // annotation is unhidden as in the applied-template branch.
                        foreach (var fil in orthoView3D.GetFilters().ToList())
                        {
                            orthoView3D.SetFilterVisibility(fil, true);
                        }
                        orthoView3D.AreAnnotationCategoriesHidden = false;
                        orthoView3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_TextNotes), false);
                        orthoView3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Dimensions), false);
                        orthoView3D.SetCategoryHidden(new ElementId((BuiltInCategory)(-2005022)), false);
                    }
                }
                // The name comes from GetViewName, separate from the name matched for deletion
                // above.
                orthoView3D.Name = SpoolHelpers_Revit.GetViewName(SpoolAssembly.Assembly, setting.TitleSuffix);
                ViewOrientation3D Op = null;

                // Each ViewOrientation3D takes the view's current origin as eye, then an up vector
                // and a forward vector. All forward vectors have a negative Z, so every preset
                // looks downward.
                switch (setting.Orientation)
                {
                    case ViewOrientationOptions.SW:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(0.408248290463861, 0.408248290463861, 0.816496580927728), new XYZ(0.577350269189627, 0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.NE:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(-0.408248290463861, -0.408248290463861, 0.816496580927728), new XYZ(-0.577350269189627, -0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.NW:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(0.408248290463861, -0.408248290463861, 0.816496580927728), new XYZ(0.577350269189627, -0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.N:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(0.0, -0.816496580927728, 0.816496580927728), new XYZ(0.0, -0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.E:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(-0.816496580927728, 0.0, 0.816496580927728), new XYZ(-0.577350269189627, 0.0, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.W:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(0.816496580927728, 0.0, 0.816496580927728), new XYZ(0.577350269189627, 0.0, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.S:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(0.0, 0.816496580927728, 0.816496580927728), new XYZ(0.0, 0.577350269189627, -0.577350269189623));
                        break;
                    // Any orientation without its own case, BestFit included, falls through to the
                    // SE vectors.
                    default:
                    case ViewOrientationOptions.SE:
                        Op = new ViewOrientation3D(orthoView3D.Origin, new XYZ(-0.408248290463863, 0.408248290463863, 0.816496580927726), new XYZ(-0.577350269189626, 0.577350269189626, -0.577350269189626));
                        break;
                }
                if (Op != null)
                {
                    orthoView3D.SetOrientation(Op);
                }
                // BestFit first gets the SE preset, then RotateIsometricToAssemblyLength turns it
                // from there.
                if (setting.Orientation == ViewOrientationOptions.BestFit)
                {
                    ViewUtils.RotateIsometricToAssemblyLength(orthoView3D, SpoolAssembly, setting.Orientation);
                }
                // Orientation is saved and locked only after any BestFit rotation, so the lock
                // holds the final direction.
                orthoView3D.SaveOrientationAndLock();


                // True when there is no template or the template was only applied. A view bound to
                // a template skips these overrides and keeps the template's settings.
                if (templateView == ElementId.InvalidElementId || (templateView != ElementId.InvalidElementId && setting.ApplyViewTemplate))
                {
                    // Scale 1 and Fine detail are set regardless of the template.
                    // CanCategoryBeHidden guards each category so one the view rejects is passed
                    // over instead of throwing.
                    orthoView3D.Scale = 1;
                    orthoView3D.DetailLevel = ViewDetailLevel.Fine;
                    foreach (var catType in catsToHidden)
                    {
                        var cat = new ElementId(catType);
                        if (orthoView3D.CanCategoryBeHidden(cat))
                        {
                            orthoView3D.SetCategoryHidden(cat, true);
                        }
                    }

                    foreach (var item in worksetList)
                    {
                        // Each workset is tried on its own. One that throws is logged and the loop
                        // goes on to the rest.
                        try
                        {
                            if (item != null && item.IsValidObject && item.Id != WorksetId.InvalidWorksetId)
                            {
                                orthoView3D.SetWorksetVisibility(item.Id, WorksetVisibility.Visible);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }


                    // Subcategories named FabPro_IsoDimension under any category get a light grey
                    // (192,192,192) solid foreground on both surface and cut faces.
                    List<string> Categories = new List<string> { "FabPro_IsoDimension" };
                    if (Categories != null && Categories.Count > 0)
                    {
                        var subCategories = new List<Category>();
                        foreach (Category category in document.Settings.Categories)
                        {
                            foreach (Category subCategory in category.SubCategories)
                            {
                                if (Categories.Contains(subCategory.Name))
                                    subCategories.Add(subCategory);
                            }
                        }
                        var color = new Color(192, 192, 192);
                        // First throws if the document has no solid fill pattern. That ends the
                        // whole method through the outer catch, returning null with "Unable to
                        // create Isometric View".
                        var solidFill = new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().ToList().Where(p => p.GetFillPattern().IsSolidFill).ToList().First();
                        var overrideGraphicSettings = new OverrideGraphicSettings();
                        overrideGraphicSettings.SetSurfaceForegroundPatternColor(color);
                        overrideGraphicSettings.SetCutForegroundPatternColor(color);
                        overrideGraphicSettings.SetSurfaceForegroundPatternId(solidFill.Id);
                        overrideGraphicSettings.SetCutForegroundPatternId(solidFill.Id);
                        overrideGraphicSettings.SetSurfaceForegroundPatternVisible(true);
                        overrideGraphicSettings.SetCutForegroundPatternVisible(true);

                        foreach (var category in subCategories)
                        {
                            orthoView3D.SetCategoryOverrides(category.Id, overrideGraphicSettings);
                        }
                    }
                }

                // No north arrow size is given for isometric views. The definition and setting go
                // to ComputeCellsAndAssignContents before the view object is built.
                var def = new SheetElementDefinition(Sheet, SheetGrid, setting.Placement, orthoView3D, null);

                ComputeCellsAndAssignContents(def, setting);

                // The view is wrapped with the assembly center so later sketching is relative to
                // that point.
                BP_Iso = new BIMProViewIsometric(new SketchableView_Revit(orthoView3D, SpoolAssembly.Center), def, setting);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                // The message is generic; the exception itself goes only to the log.
                ErrorMessages.Add("Unable to create Isometric View");
            }
            return BP_Iso;

        }

        /// <summary>
        /// Mirrors createIsoView for a detail section looking along the assembly. It differs in its
        /// fixed section orientation, its category hiding by orientation option, hiding rather than
        /// shading the FabPro_IsoDimension subcategories, and an optional north arrow. It returns
        /// null on any failure.
        /// </summary>
        private BIMProViewPlan createPlanView(ViewCreationPlanSetting setting, FamilySymbolSize northArrowSize, bool hideInsulation)
        {
            BIMProViewPlan BP_Plan = null;
            try
            {
                Document document = Sheet.Document;
                List<BuiltInCategory> catsToHidden = new List<BuiltInCategory>() {
                    (BuiltInCategory)(-2000278),
                    (BuiltInCategory)(-2000200),
                    (BuiltInCategory)(-2000711),
                    BuiltInCategory.OST_Site
                };
                if (hideInsulation)
                {
                    catsToHidden.Add((BuiltInCategory)(-2008198));
                    catsToHidden.Add((BuiltInCategory)(-2008220));
                    catsToHidden.Add((BuiltInCategory)(-2008221));
                    catsToHidden.Add(BuiltInCategory.OST_DuctInsulations);
                    catsToHidden.Add(BuiltInCategory.OST_DuctLinings);
                    catsToHidden.Add(BuiltInCategory.OST_PipeInsulations);

                }
                var worksetList = new FilteredWorksetCollector(document).ToList();
                // The section orientation is the enum value cast from its number, not derived from
                // the setting.
                var plan = AssemblyViewUtils.CreateDetailSection(
                                document, SpoolAssembly.Assembly.Id, (AssemblyDetailViewOrientation)3);

                // A template carried by the new section is cleared before naming and rotation.
                if (plan.ViewTemplateId != ElementId.InvalidElementId)
                {
                    plan.ViewTemplateId = ElementId.InvalidElementId;
                }
                plan.Name = SpoolHelpers_Revit.GetViewName(SpoolAssembly.Assembly, setting.TitleSuffix);
                ViewUtils.RotateSectionToAssemblyLength(plan, SpoolAssembly, setting.Orientation);
                // The category cast from its number is hidden for every orientation except
                // VerticalOnSheet, HorizontalOnSheet, BestFit and PerpendicularElevation.
                if (setting.Orientation != ViewOrientationOptions.VerticalOnSheet &&
                    setting.Orientation != ViewOrientationOptions.HorizontalOnSheet && setting.Orientation != ViewOrientationOptions.BestFit && setting.Orientation != ViewOrientationOptions.PerpendicularElevation)
                {
                    plan.SetCategoryHidden(new ElementId((BuiltInCategory)(-2000537)), true);
                }


                var templateView = new FilteredElementCollector(document).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().ToList().FirstOrDefault(p => p.Name.Equals(setting.ViewTemplateName, StringComparison.InvariantCultureIgnoreCase))?.Id;
                if (templateView == null)
                {
                    templateView = ElementId.InvalidElementId;
                }
                // Same template rule as the iso view. Applying copies settings once; assigning
                // binds the section to the template and skips the overrides below. Unlike the iso
                // view, no annotation categories are unhidden afterward.
                if (templateView != ElementId.InvalidElementId && setting.ApplyViewTemplate)
                {
                    Autodesk.Revit.DB.View useTempView = document.GetElement(templateView) as Autodesk.Revit.DB.View;
                    if (useTempView != null)
                    {
                        plan.ApplyViewTemplateParameters(useTempView);
                    }
                }
                else if (templateView != ElementId.InvalidElementId && !setting.ApplyViewTemplate)
                {
                    plan.ViewTemplateId = templateView;
                }

                if (templateView == ElementId.InvalidElementId || (templateView != ElementId.InvalidElementId && setting.ApplyViewTemplate))
                {
                    plan.Scale = 1;
                    plan.DetailLevel = ViewDetailLevel.Fine;
                    foreach (var catType in catsToHidden)
                    {
                        var cat = new ElementId(catType);
                        if (plan.CanCategoryBeHidden(cat))
                        {
                            plan.SetCategoryHidden(cat, true);
                        }
                    }

                    // Workset visibility here has no per-item try. A workset that throws aborts
                    // the plan view and reports "Unable to create Plan View".
                    foreach (var item in worksetList)
                    {
                        if (item != null && item.IsValidObject && item.Id != WorksetId.InvalidWorksetId)
                        {
                            plan.SetWorksetVisibility(item.Id, WorksetVisibility.Visible);
                        }
                    }

                    List<string> Categories = new List<string> { "FabPro_IsoDimension" };
                    if (Categories != null && Categories.Count > 0)
                    {
                        var subCategories = new List<Category>();
                        foreach (Category category in document.Settings.Categories)
                        {
                            foreach (Category subCategory in category.SubCategories)
                            {
                                if (Categories.Contains(subCategory.Name))
                                    subCategories.Add(subCategory);
                            }
                        }
                        // In plan the FabPro_IsoDimension subcategories are hidden outright
                        // instead of shaded.
                        foreach (var category in subCategories)
                        {
                            plan.SetCategoryHidden(category.Id, true);

                        }
                    }
                }

                // The north arrow size reaches the definition only when the setting asks for north
                // arrows; otherwise null is passed, as for iso views.
                FamilySymbolSize northArrowFSS = null;
                if (setting.HasNorthArrows)
                {
                    northArrowFSS = northArrowSize;
                }

                var def = new SheetElementDefinition(Sheet, SheetGrid, setting.Placement, plan, northArrowFSS);

                ComputeCellsAndAssignContents(def, setting);

                BP_Plan = new BIMProViewPlan(new SketchableView_Revit(plan, SpoolAssembly.Center), def, setting);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                ErrorMessages.Add("Unable to create Plan View");
            }
            return BP_Plan;

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Places every view that has a view and a definition, in the order isometric, plan,
        /// elevation. Boneyard views are laid out from the titleblock's left edge; others use a
        /// custom point or the definition's point. Any exception stops the remaining placements and
        /// adds "Unable to create viewports".
        /// </summary>
        public void CreateViewports(SpoolSheetSettings settings)
        {
            if (Sheet == null)
            {
                return;
            }

            try
            {
                Document document = Sheet.Document;
                // Regeneration brings the view outlines up to date before their heights are
                // measured.
                document.Regenerate();

                double minX = Titleblock.Bounds.Min.X;
                // maxY is minus half the tallest boneyard outline height (Max.V − Min.V) across
                // all three lists, or 0 when none is boneyard. Example: heights 0.3 and 0.5 give
                // maxY = −0.25.
                double maxY = -(IsometricViews
                        .Where(v => v.Setting?.Placement == SheetPositionType.Boneyard && v.SketchableView?.View != null)
                        .Select(v => v.SketchableView.View.Outline.Max.V - v.SketchableView.View.Outline.Min.V)
                    .Concat(PlanViews
                        .Where(v => v.Setting?.Placement == SheetPositionType.Boneyard && v.SketchableView?.View != null)
                        .Select(v => v.SketchableView.View.Outline.Max.V - v.SketchableView.View.Outline.Min.V))
                    .Concat(ElevationViews
                        .Where(v => v.Setting?.Placement == SheetPositionType.Boneyard && v.SketchableView?.View != null)
                        .Select(v => v.SketchableView.View.Outline.Max.V - v.SketchableView.View.Outline.Min.V))
                    .DefaultIfEmpty(0).Max()) / 2d;

                foreach (var isoView in IsometricViews)
                {
                    if (isoView.SketchableView != null &&
                        isoView.SketchableView.View != null &&
                        isoView.Definition != null)
                    {
                        var ipt = default(XYZ);
                        if (isoView.Setting?.Placement == SheetPositionType.Boneyard)
                        {
                            // minX is passed by ref and shared across all three loops. Any change
                            // the helper makes carries to the next boneyard view in iso, plan,
                            // elevation order.
                            ipt = getBoneyardInsertionPoint(isoView.SketchableView.View, maxY, ref minX);
                        }
                        else
                            ipt = getCustomInsertionPoint(isoView.Setting) ?? isoView.Definition.GetInsertionPoint();

                        var orthoView3D = isoView.SketchableView.View as View3D;
                        if (orthoView3D != null)
                        {
                            // The iso orientation is reset before the viewport is created.
                            ViewUtils.ResetIsoViewOrientation(orthoView3D);
                        }

                        // Iso and plan viewports are created without a CanAddViewToSheet check. A
                        // view that cannot go on this sheet throws and ends the method through the
                        // catch, leaving the views after it unplaced.
                        var viewPort = Viewport.Create(document, Sheet.Id, isoView.SketchableView.View.Id, ipt);
                        ViewUtils.SetBimProViewportType(viewPort, isoView.Setting.ShowTitle);
                        // The created viewport is stored on the view object so later steps can
                        // reach it.
                        isoView.Viewport = viewPort;

                    }
                }
                foreach (var planView in PlanViews)
                {
                    if (planView.SketchableView != null &&
                        planView.SketchableView.View != null &&
                        planView.Definition != null)
                    {
                        var ipt = default(XYZ);
                        if (planView.Setting?.Placement == SheetPositionType.Boneyard)
                        {
                            ipt = getBoneyardInsertionPoint(planView.SketchableView.View, maxY, ref minX);
                        }
                        else
                            ipt = getCustomInsertionPoint(planView.Setting) ?? planView.Definition.GetInsertionPoint();

                        var viewPort = Viewport.Create(document, Sheet.Id, planView.SketchableView.View.Id, ipt);
                        ViewUtils.SetBimProViewportType(viewPort, planView.Setting.ShowTitle);
                        planView.Viewport = viewPort;
                    }
                }
                foreach (var elevationView in ElevationViews)
                {
                    if (elevationView.SketchableView != null &&
                        elevationView.SketchableView.View != null &&
                        elevationView.Definition != null)
                    {
                        var view = elevationView.SketchableView.View;
                        var ipt = default(XYZ);
                        if (elevationView.Setting?.Placement == SheetPositionType.Boneyard)
                        {
                            ipt = getBoneyardInsertionPoint(view, maxY, ref minX);
                        }
                        else
                            ipt = getCustomInsertionPoint(elevationView.Setting) ?? elevationView.Definition.GetInsertionPoint();

                        // Only elevations are checked first; one that cannot be added is skipped
                        // silently and its Viewport stays unset.
                        if (Viewport.CanAddViewToSheet(document, Sheet.Id, view.Id))
                        {
                            var viewPort = Viewport.Create(document, Sheet.Id, view.Id, ipt);
                            ViewUtils.SetBimProViewportType(viewPort, elevationView.Setting.ShowTitle);
                            elevationView.Viewport = viewPort;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                ErrorMessages.Add("Unable to create viewports");
            }
        }

        /// <summary>
        /// Replaces PlanViews with what is found on the sheet, discarding any list already held.
        /// </summary>
        public void ReadPlanViewport()
        {
            PlanViews = ReadPlanViews(Sheet, SheetGrid, this);
        }

        /// <summary>
        /// Rebuilds plan view objects from an existing sheet. It keeps only viewports whose view is
        /// a ViewSection looking almost exactly along +Z, so other sections and views are left out.
        /// spoolSheet must have SpoolAssembly set.
        /// </summary>
        public static List<BIMProViewPlan> ReadPlanViews(ViewSheet viewSheet, BIMProSheetGrid sheetGrid, SpoolSheet spoolSheet)
        {
            var results = new List<BIMProViewPlan>();

            var doc = viewSheet.Document;

            // The collector is scoped to the sheet's id, so it returns only viewports owned by
            // this sheet.
            var viewportList = new FilteredElementCollector(viewSheet.Document, viewSheet.Id).OfClass(typeof(Viewport))
                .Cast<Viewport>().ToList();

            foreach (var vp in viewportList)
            {
                if (doc.GetElement(vp.ViewId) is Autodesk.Revit.DB.View view && view is ViewSection vs && vs.ViewDirection.IsAlmostEqualTo(XYZ.BasisZ))
                {
                    var sketchableView = new SketchableView_Revit(view, spoolSheet.SpoolAssembly.Center);
                    // ReadViewDefinition rebuilds the grid definition from the viewport. The plan
                    // object is built from the viewport rather than a creation setting.
                    var definition = ReadViewDefinition(viewSheet, sheetGrid, vp);

                    var planView = new BIMProViewPlan(sketchableView, definition, vp);

                    results.Add(planView);
                }
            }
            return results;
        }

        /// <summary>
        /// Replaces IsometricViews with the result of ReadIsoViews for this sheet and grid.
        /// </summary>
        public void ReadIsoViewport()
        {
            IsometricViews = ReadIsoViews(Sheet, SheetGrid, this);
        }

        #endregion
    }

}
