/*
 * Builds the isometric 3D view and the top detail section for a spool assembly, fits each onto the
 * sheet grid, places them as viewports, and reads plan viewports back from an existing sheet. Each
 * create method makes a Revit view from the assembly and resolves a view template by name. It then
 * sets category, workset and subcategory visibility, reserves grid cells through a
 * SheetElementDefinition, and wraps the result in a BIMPro view object. CreateViewports runs later
 * over the IsometricViews, PlanViews and ElevationViews collections and turns each stored
 * definition's insertion point into a viewport. The create and viewport methods log failures and
 * add to ErrorMessages instead of throwing.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.Spools;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames;
using ViewFrames.Sheets;
using ViewFrames_Revit.Views;
using DB = Autodesk.Revit.DB;


namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        #region Create Views

        /// <summary>
        /// Returns null when any step throws, after logging and adding a message to ErrorMessages,
        /// so callers must check the result. It deletes and creates elements directly, so it needs
        /// an open transaction from the caller, as the Revit API requires for model changes.
        /// </summary>
        private BIMProViewIsometric createIsoView(ViewCreationIsometricSetting setting,
            bool hideInsulation = false)
        {
            // Stays null unless the try block runs to its end.
            BIMProViewIsometric viewBimPro = null;

            try
            {
                Document document = Sheet.Document;

                #region Hide category

                // These categories are hidden only when the view is not bound to a template. The
                // six insulation and lining categories join the list only when hideInsulation is
                // true.
                List<BuiltInCategory> hidingCategories = new List<BuiltInCategory>
                {
                    BuiltInCategory.OST_Viewers,
                    BuiltInCategory.OST_Sections,
                    BuiltInCategory.OST_ReferenceLines,
                    BuiltInCategory.OST_Site,
                };
                if (hideInsulation)
                {
                    hidingCategories.Add(BuiltInCategory.OST_FabricationDuctworkInsulation);
                    hidingCategories.Add(BuiltInCategory.OST_FabricationPipeworkInsulation);
                    hidingCategories.Add(BuiltInCategory.OST_FabricationDuctworkLining);
                    hidingCategories.Add(BuiltInCategory.OST_DuctInsulations);
                    hidingCategories.Add(BuiltInCategory.OST_DuctLinings);
                    hidingCategories.Add(BuiltInCategory.OST_PipeInsulations);
                }
                // Worksets are collected up front; every valid one is later made visible in the
                // view.
                var worksets = new FilteredWorksetCollector(document).ToList();

                #endregion Hide category

                // Looks for an earlier 3D view named as the assembly name, a space and the title
                // suffix, e.g. assembly "A1" with suffix "Iso" gives "A1 Iso". Only the first
                // match is used.
                View3D existView = new FilteredElementCollector(document).OfClass(typeof(View3D)).Cast<View3D>().ToList()
                    .FirstOrDefault(p => p.Name == SpoolAssembly.Assembly.Name + " " + setting.TitleSuffix);

                if (existView != null)
                {
                    document.Delete(existView.Id);
                    // Regenerating after the delete brings the model up to date before the new
                    // assembly view is created.
                    document.Regenerate();
                }
                View3D view3D;
                #region Create View 3D
                // Takes the first view of any kind whose name matches ViewTemplateName ignoring
                // case. No match leaves templateViewId as InvalidElementId, which every branch
                // below treats as "no template".
                var templateView = (from View p in new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>().ToList() where p.Name.Equals(setting.ViewTemplateName, StringComparison.InvariantCultureIgnoreCase) select p)
                   .FirstOrDefault();


                ElementId templateViewId = templateView?.Id;
                if (templateViewId == null)
                {
                    templateViewId = ElementId.InvalidElementId;
                }

                // With dimensions, the helper builds the view and receives the template id and
                // apply flag itself; the else branch handles the plain assembly view.
                if (setting.HasDimensions)
                {
                    view3D = SpoolHelpers_Revit.CreateMockAssemblyView3D(SpoolAssembly, setting.HasContinuationTexts, templateViewId, setting.ApplyViewTemplate);

                }
                else
                {
                    view3D = DB.AssemblyViewUtils.Create3DOrthographic(document, SpoolAssembly.Assembly.Id);

                    // The new assembly view may come with a template already; clearing it first
                    // lets the branches below decide how the template is used.
                    if(view3D.ViewTemplateId != ElementId.InvalidElementId)
                    {
                        view3D.ViewTemplateId = ElementId.InvalidElementId;
                    }

                    // ApplyViewTemplate true copies the template's settings once and leaves the
                    // view free of a template. It then forces annotation categories, text notes,
                    // dimensions and detail groups back on in case the template hid them.
                    if(templateViewId != ElementId.InvalidElementId && setting.ApplyViewTemplate)
                    {
                        var template = document.GetElement(templateViewId) as View;
                        if(template != null)
                        {
                            view3D.ApplyViewTemplateParameters(template);
                        }
                        view3D.AreAnnotationCategoriesHidden = false;
                        view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_TextNotes), false);
                        view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Dimensions), false);
                        view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_IOSDetailGroups), false);
                    }
                    else if (templateViewId != ElementId.InvalidElementId && !setting.ApplyViewTemplate)
                    {
                        // ApplyViewTemplate false binds the view to the template, so the template
                        // keeps governing it and the property block below is skipped.
                        view3D.ViewTemplateId = templateViewId;
                    }
                    else if (templateViewId == ElementId.InvalidElementId)
                    {
                        // Without a template, every filter already on the view is made visible and
                        // annotations are shown.
                        foreach (var filterId in view3D.GetFilters().ToList())
                        {
                            view3D.SetFilterVisibility(filterId, true);
                        }

                        view3D.AreAnnotationCategoriesHidden = false;
                        view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_TextNotes), false);
                        view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_Dimensions), false);
                        view3D.SetCategoryHidden(new ElementId(BuiltInCategory.OST_IOSDetailGroups), false);
                    }
                }
                #endregion Create View 3D
                view3D.Name = SpoolHelpers_Revit.GetViewName(SpoolAssembly.Assembly, setting.TitleSuffix);

                #region Set orientation
                // Each case builds a ViewOrientation3D from the view's current origin, an up
                // vector and a forward direction. Every forward vector has negative Z and every up
                // vector positive Z. Mirror-image cases differ only in the signs of X and Y.
                ViewOrientation3D orientation = null;
                switch (setting.Orientation)
                {
                    case ViewOrientationOptions.SW:
                        orientation =
                            new ViewOrientation3D(view3D.Origin, new XYZ(0.408248290463861, 0.408248290463861, 0.816496580927728),
                                new XYZ(0.577350269189627, 0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.NE:
                        orientation =
                            new ViewOrientation3D(view3D.Origin, new XYZ(-0.408248290463861, -0.408248290463861, 0.816496580927728),
                                new XYZ(-0.577350269189627, -0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.NW:
                        orientation =
                            new ViewOrientation3D(view3D.Origin, new XYZ(0.408248290463861, -0.408248290463861, 0.816496580927728),
                                new XYZ(0.577350269189627, -0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.N:
                        orientation = new ViewOrientation3D(view3D.Origin, new XYZ(0, -0.816496580927728, 0.816496580927728),
                            new XYZ(0, -0.577350269189627, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.E:
                        orientation =
                            new ViewOrientation3D(view3D.Origin, new XYZ(-0.816496580927728, 0, 0.816496580927728),
                                new XYZ(-0.577350269189627, 0, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.W:
                        orientation =
                            new ViewOrientation3D(view3D.Origin, new XYZ(0.816496580927728, 0, 0.816496580927728),
                                new XYZ(0.577350269189627, 0, -0.577350269189623));
                        break;
                    case ViewOrientationOptions.S:
                        orientation =
                            new ViewOrientation3D(view3D.Origin, new XYZ(0, 0.816496580927728, 0.816496580927728),
                                new XYZ(0, 0.577350269189627, -0.577350269189623));
                        break;
                    // Any option without its own case, BestFit included, gets this default;
                    // BestFit is then rotated below.
                    default:
                        orientation =
                            new ViewOrientation3D(view3D.Origin,
                                new XYZ(-0.408248290463863, 0.408248290463863, 0.816496580927726),
                                new XYZ(-0.577350269189626, 0.577350269189626, -0.577350269189626));
                        break;
                }
                #endregion Set orientation

                if (orientation != null)
                {
                    view3D.SetOrientation(orientation);
                }

                if (setting.Orientation == ViewOrientationOptions.BestFit)
                {
                    // BestFit turns the default orientation to follow the assembly's length.
                    ViewUtils.RotateIsometricToAssemblyLength(view3D, SpoolAssembly, setting.Orientation);
                }

                // Saving and locking comes after any rotation, so the locked view keeps the final
                // direction.
                view3D.SaveOrientationAndLock();

                #region Set view properties

                // Scale, detail level and visibility are set only when no template was found or
                // its settings were copied. A bound template controls these itself.
                if (templateViewId == ElementId.InvalidElementId || (templateViewId != ElementId.InvalidElementId && setting.ApplyViewTemplate))
                {
                    view3D.Scale = 1;
                    view3D.DetailLevel = DB.ViewDetailLevel.Fine;

                    // CanCategoryBeHidden skips categories this view cannot hide instead of
                    // letting SetCategoryHidden fail.
                    foreach (var cat in hidingCategories)
                    {
                        var catId = new ElementId(cat);
                        if (view3D.CanCategoryBeHidden(catId))
                        {
                            view3D.SetCategoryHidden(catId, true);
                        }
                    }

                    // Each workset gets its own try, so one failure is logged and the rest are
                    // still made visible.
                    foreach (var workset in worksets)
                    {
                        try
                        {
                            if (workset != null)
                            {
                                if (workset.IsValidObject && workset.Id != WorksetId.InvalidWorksetId)
                                {
                                    view3D.SetWorksetVisibility(workset.Id, WorksetVisibility.Visible);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }

                    // Only subcategories with exactly this name get the grey solid override below.
                    var namesBIMProCategories = new List<string>
                {
                    "FabPro_IsoDimension"
                };
                    if (namesBIMProCategories != null && namesBIMProCategories.Count > 0)
                    {
                        List<Category> bimProCategories = new List<Category>();
                        // Searches the subcategories of every document category; top-level
                        // categories are not matched. With no match the list stays empty and no
                        // override is set.
                        foreach (Category item in document.Settings.Categories)
                        {
                            foreach (Category subCat in item.SubCategories)
                            {
                                if (namesBIMProCategories.Contains(subCat.Name))
                                {
                                    bimProCategories.Add(subCat);
                                }
                            }
                        }

                        // RGB 192, 192, 192 is a light grey used for both the surface and the cut
                        // pattern.
                        var color = new Autodesk.Revit.DB.Color(192, 192, 192);
                        // First throws if the document has no solid fill pattern; the outer catch
                        // then logs it and the method returns null.
                        FillPatternElement fillPattern = (from FillPatternElement item in
                            new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).ToList() where item.GetFillPattern().IsSolidFill select item).First();
                        OverrideGraphicSettings ogs = new OverrideGraphicSettings();
                        ogs.SetSurfaceForegroundPatternColor(color);
                        ogs.SetCutForegroundPatternColor(color);
                        ogs.SetSurfaceForegroundPatternId(fillPattern.Id);
                        ogs.SetCutForegroundPatternId(fillPattern.Id);
                        ogs.SetSurfaceForegroundPatternVisible(true);
                        ogs.SetCutForegroundPatternVisible(true);
                        foreach (Category item in bimProCategories)
                        {
                            view3D.SetCategoryOverrides(item.Id, ogs);
                        }
                    }
                }
                #endregion Set view properties

                // The definition ties the view to the sheet and grid with the chosen placement;
                // the branches below reserve its cells.
                var viewDefinition = new SheetElementDefinition(Sheet, SheetGrid, setting.Placement, view3D);

                bool isCustomAssigned = false;
                // Custom placement is used only when all four bounds have values; otherwise it
                // falls through to the default size.
                if (setting.Placement == SheetPositionType.Custom)
                {
                    if (setting.MinX.HasValue && setting.MaxX.HasValue && setting.MinY.HasValue && setting.MaxY.HasValue)
                    {
                        // Custom bounds become grid indices by dividing X by ColumnWidth and Y by
                        // RowHeight. Min takes Ceiling minus 1 and max takes Ceiling minus
                        // 2. Example with ColumnWidth 0.1: MinX 0.25 gives 2, MaxX 0.55 gives 4.
                        int colMin = Convert.ToInt32(Math.Ceiling(setting.MinX.Value / SheetGrid.ColumnWidth)) - 1;
                        int colMax = Convert.ToInt32(Math.Ceiling(setting.MaxX.Value / SheetGrid.ColumnWidth)) - 2;
                        int rowMin = Convert.ToInt32(Math.Ceiling(setting.MinY.Value / SheetGrid.RowHeight)) - 1;
                        int rowMax = Convert.ToInt32(Math.Ceiling(setting.MaxY.Value / SheetGrid.RowHeight)) - 2;

                        // Reserves the computed column and row ranges for this view, columns
                        // first.
                        SheetGrid.AssignContents(viewDefinition, colMin, colMax, rowMin, rowMax);

                        isCustomAssigned = true;
                    }
                }

                if (!isCustomAssigned)
                {
                    // The default size divides fixed extents by row height and column width and
                    // rounds up, so a partial row or column counts as whole. Example with
                    // RowHeight 0.1: 0.24999999990000002 / 0.1 is about 2.5, and the ceiling gives
                    // 3 rows.
                    int numberOfRows = Convert.ToInt32(Math.Ceiling(0.24999999990000002 / SheetGrid.RowHeight));
                    int numberOfColumns = Convert.ToInt32(Math.Ceiling(0.41666666650000006 / SheetGrid.ColumnWidth));

                    // This overload takes rows before columns, unlike the range overload above,
                    // which takes columns first.
                    SheetGrid.AssignContents(viewDefinition, numberOfRows, numberOfColumns);
                    // IsCalculatedSize is set only on this default path, never for custom bounds.
                    viewDefinition.IsCalculatedSize = true;
                }

                // Wraps the Revit view with the assembly center. The definition and setting travel
                // with it to CreateViewports.
                viewBimPro = new BIMProViewIsometric(new SketchableView_Revit(view3D, SpoolAssembly.Center), viewDefinition,
                    setting);
            }
            catch (Exception ex)
            {
                // A view created before the failure is not deleted here and stays in the document.
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create Isometric View");
            }

            return viewBimPro;
        }

        /// <summary>
        /// Follows createIsoView but builds a detail section from the top of the assembly. No
        /// existing view is deleted, and the dimension subcategory is hidden instead of greyed.
        /// Workset errors are not caught one by one, and a north-arrow size can join the
        /// definition. Returns null on failure.
        /// </summary>
        private BIMProViewPlan createPlanView(ViewCreationPlanSetting setting, FamilySymbolSize northArrowSize,
            bool hideInsulation = false)
        {
            BIMProViewPlan viewBimPro = null;

            try
            {
                Document document = Sheet.Document;

                #region Hide category

                List<BuiltInCategory> hidingCategories = new List<BuiltInCategory>
                {
                    BuiltInCategory.OST_Viewers,
                    BuiltInCategory.OST_Sections,
                    BuiltInCategory.OST_ReferenceLines,
                    BuiltInCategory.OST_Site,
                };
                if (hideInsulation)
                {
                    hidingCategories.Add(BuiltInCategory.OST_FabricationDuctworkInsulation);
                    hidingCategories.Add(BuiltInCategory.OST_FabricationPipeworkInsulation);
                    hidingCategories.Add(BuiltInCategory.OST_FabricationDuctworkLining);
                    hidingCategories.Add(BuiltInCategory.OST_DuctInsulations);
                    hidingCategories.Add(BuiltInCategory.OST_DuctLinings);
                    hidingCategories.Add(BuiltInCategory.OST_PipeInsulations);
                }

                var worksets = new FilteredWorksetCollector(document).ToList();

                #endregion Hide category

                #region Create View

                // The section comes from the assembly with the ElevationTop orientation. Any
                // template it arrives with is cleared so the branches below decide.
                ViewSection viewSection = DB.AssemblyViewUtils.CreateDetailSection(document, SpoolAssembly.Assembly.Id, AssemblyDetailViewOrientation.ElevationTop);

                if(viewSection.ViewTemplateId != ElementId.InvalidElementId)
                {
                    viewSection.ViewTemplateId = ElementId.InvalidElementId;
                }

                viewSection.Name = SpoolHelpers_Revit.GetViewName(SpoolAssembly.Assembly, setting.TitleSuffix);

                // Rotation to the assembly length comes before the template lookup. Elevation
                // marks stay visible only for VerticalOnSheet, HorizontalOnSheet, BestFit and
                // PerpendicularElevation and are hidden for any other option.
                ViewUtils.RotateSectionToAssemblyLength(viewSection, SpoolAssembly, setting.Orientation);
                if (setting.Orientation != ViewOrientationOptions.VerticalOnSheet && setting.Orientation != ViewOrientationOptions.HorizontalOnSheet && setting.Orientation != ViewOrientationOptions.BestFit && setting.Orientation != ViewOrientationOptions.PerpendicularElevation)
                {
                    viewSection.SetCategoryHidden(new ElementId(BuiltInCategory.OST_ElevationMarks), true);
                }

                // Same case-insensitive first-match lookup as the isometric view.
                var templateView = (from View p in new FilteredElementCollector(document).OfClass(typeof(View)).Cast<View>().ToList() where p.Name.Equals(setting.ViewTemplateName,StringComparison.InvariantCultureIgnoreCase) select p)
                  .FirstOrDefault();

                ElementId templateViewId = templateView?.Id;
                if (templateViewId == null)
                {
                    templateViewId = ElementId.InvalidElementId;
                }


                // Settings are copied once when ApplyViewTemplate is true and the template is
                // bound otherwise. Unlike the isometric path, no annotation categories are forced
                // back on and filters are left as they are.
                if (templateViewId != ElementId.InvalidElementId && setting.ApplyViewTemplate)
                {
                    var template = document.GetElement(templateViewId) as View;
                    if (template != null)
                    {
                        viewSection.ApplyViewTemplateParameters(template);
                    }
                }
                else if (templateViewId != ElementId.InvalidElementId && !setting.ApplyViewTemplate)
                {
                    viewSection.ViewTemplateId = templateViewId;
                }

                #region Set View Properties

                // Same rule as the isometric view: properties are set only when the section is not
                // bound to a template.
                if (templateViewId == ElementId.InvalidElementId || (templateViewId != ElementId.InvalidElementId && setting.ApplyViewTemplate))
                {
                    viewSection.Scale = 1;
                    viewSection.DetailLevel = DB.ViewDetailLevel.Fine;

                    foreach (var cat in hidingCategories)
                    {
                        var catId = new ElementId(cat);
                        if (viewSection.CanCategoryBeHidden(catId))
                        {
                            viewSection.SetCategoryHidden(catId, true);
                        }
                    }

                    // There is no try per workset here, so one failing workset ends the method
                    // through the outer catch.
                    foreach (var workset in worksets)
                    {
                        if (workset != null)
                        {
                            if (workset.IsValidObject && workset.Id != WorksetId.InvalidWorksetId)
                            {
                                viewSection.SetWorksetVisibility(workset.Id, WorksetVisibility.Visible);
                            }
                        }
                    }

                    var namesBIMProCategories = new List<string>
                {
                    "FabPro_IsoDimension"
                };
                    if (namesBIMProCategories != null && namesBIMProCategories.Count > 0)
                    {
                        List<Category> bimProCategories = new List<Category>();
                        foreach (Category item in document.Settings.Categories)
                        {
                            foreach (Category subCat in item.SubCategories)
                            {
                                if (namesBIMProCategories.Contains(subCat.Name))
                                {
                                    bimProCategories.Add(subCat);
                                }
                            }
                        }

                        // Plan views hide the matched dimension subcategories instead of applying
                        // the grey override used in the isometric view.
                        foreach (Category item in bimProCategories)
                        {
                            viewSection.SetCategoryHidden(item.Id, true);
                        }
                    }
                }

                #endregion Set View Properties

                FamilySymbolSize size = null;
                // The north-arrow size reaches the definition only when north arrows are enabled;
                // otherwise it stays null.
                if (setting.HasNorthArrows)
                    size = northArrowSize;

                var viewDefinition = new SheetElementDefinition(Sheet, SheetGrid, setting.Placement, viewSection, size);

                bool isCustomAssigned = false;
                if (setting.Placement == SheetPositionType.Custom)
                {
                    if (setting.MinX.HasValue && setting.MaxX.HasValue && setting.MinY.HasValue && setting.MaxY.HasValue)
                    {
                        // Same bound-to-cell mapping as the isometric view: minimum indices take
                        // the ceiling minus 1, maximum indices the ceiling minus 2.
                        int colMin = Convert.ToInt32(Math.Ceiling(setting.MinX.Value / SheetGrid.ColumnWidth)) - 1;
                        int colMax = Convert.ToInt32(Math.Ceiling(setting.MaxX.Value / SheetGrid.ColumnWidth)) - 2;
                        int rowMin = Convert.ToInt32(Math.Ceiling(setting.MinY.Value / SheetGrid.RowHeight)) - 1;
                        int rowMax = Convert.ToInt32(Math.Ceiling(setting.MaxY.Value / SheetGrid.RowHeight)) - 2;

                        SheetGrid.AssignContents(viewDefinition, colMin, colMax, rowMin, rowMax);

                        isCustomAssigned = true;
                    }
                }

                if (!isCustomAssigned)
                {
                    // Same fixed default size as the isometric view, rows passed first.
                    int numberOfRows = Convert.ToInt32(Math.Ceiling(0.24999999990000002 / SheetGrid.RowHeight));
                    int numberOfColumns = Convert.ToInt32(Math.Ceiling(0.41666666650000006 / SheetGrid.ColumnWidth));

                    SheetGrid.AssignContents(viewDefinition, numberOfRows, numberOfColumns);
                    viewDefinition.IsCalculatedSize = true;
                }
                viewBimPro = new BIMProViewPlan(new SketchableView_Revit(viewSection, SpoolAssembly.Center), viewDefinition,
                    setting);
                #endregion Create View
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                // As in the isometric path, a section created before the failure stays in the
                // document.
                ErrorMessages.Add("Unable to create Plan View");
            }

            return viewBimPro;
        }

        #endregion Create Views

        /// <summary>
        /// Places each stored view on the sheet at the insertion point its definition computes and
        /// stores the viewport on the item. It does nothing when Sheet is null and skips entries
        /// missing a view or definition. One try wraps all three loops, so an exception stops every
        /// later placement and adds a single message.
        /// </summary>
        public void CreateViewports(SpoolSheetSettings settings)
        {
            if (Sheet == null)
                return;

            try
            {
                Document document = Sheet.Document;

                // Regenerates so changes from the earlier view creation are applied before
                // viewports are created.
                document.Regenerate();

                foreach (var item in IsometricViews)
                {
                    if (item.SketchableView != null && item.SketchableView.View != null && item.Definition != null)
                    {
                        XYZ position = item.Definition.GetInsertionPoint();

                        View3D iso = item.SketchableView.View as View3D;

                        if(iso != null)
                        {
                            // Isometric views have their orientation reset just before placement.
                            ViewUtils.ResetIsoViewOrientation(iso);
                        }
                        
                        Viewport viewport = Viewport.Create(document, Sheet.Id, item.SketchableView.View.Id, position);

                        // The viewport type depends on whether the setting shows a title. The
                        // viewport is kept on the item for later use.
                        ViewUtils.SetBimProViewportType(viewport, item.Setting.ShowTitle);
                        item.Viewport = viewport;
                    }
                }

                foreach (var item in PlanViews)
                {
                    if (item.SketchableView != null && item.SketchableView.View != null && item.Definition != null)
                    {
                        XYZ position = item.Definition.GetInsertionPoint();

                        Viewport viewport = Viewport.Create(document, Sheet.Id, item.SketchableView.View.Id, position);

                        ViewUtils.SetBimProViewportType(viewport, item.Setting.ShowTitle);
                        item.Viewport = viewport;
                    }
                }

                foreach (var item in ElevationViews)
                {
                    if (item.SketchableView != null && item.SketchableView.View != null && item.Definition != null)
                    {
                        var view = item.SketchableView.View;
                        XYZ position = item.Definition.GetInsertionPoint();
                       
                        // Only elevation views are checked with CanAddViewToSheet. A view that
                        // cannot go on the sheet is skipped quietly and its Viewport stays unset.
                        if(Viewport.CanAddViewToSheet(document, Sheet.Id, view.Id))
                        {
                            Viewport viewport = Viewport.Create(document, Sheet.Id, view.Id, position);

                            ViewUtils.SetBimProViewportType(viewport, item.Setting.ShowTitle);
                            item.Viewport = viewport;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create viewports");
            }
        }

        /// <summary>
        /// Replaces PlanViews with the plan views found on the current sheet and grid.
        /// </summary>
        public void ReadPlanViewport()
        {
            PlanViews = ReadPlanViews(Sheet, SheetGrid, this);
        }
        /// <summary>
        /// Rebuilds plan view objects from viewports already on a sheet and returns an empty list
        /// when none qualify. There is no try here, so exceptions reach the caller.
        /// </summary>
        public static List<BIMProViewPlan> ReadPlanViews(ViewSheet viewSheet, BIMProSheetGrid sheetGrid, SpoolSheet spoolSheet)
        {
            List<BIMProViewPlan> views = new List<BIMProViewPlan>();

            Document document = viewSheet.Document;

            // Passing the sheet id limits the collector to elements in that sheet.
            foreach (Viewport viewport in new FilteredElementCollector(document, viewSheet.Id).OfClass(typeof(Viewport)).ToList().Cast<Viewport>())
            {
                ViewSection viewSection = document.GetElement(viewport.ViewId) as View as ViewSection;

                // A viewport counts as a plan only if its view is a ViewSection whose view
                // direction is almost +Z; all other viewports are skipped.
                if (viewSection != null && viewSection.ViewDirection.IsAlmostEqualTo(XYZ.BasisZ))
                {
                    SketchableView_Revit sketchableView = new SketchableView_Revit(viewSection, spoolSheet.SpoolAssembly.Center);

                    // The grid position is read back from the placed viewport instead of being
                    // recomputed from settings.
                    SheetElementDefinition elementDefinition = ReadViewDefinition(viewSheet, sheetGrid, viewport);

                    BIMProViewPlan bimProViewPlan = new BIMProViewPlan(sketchableView, elementDefinition, viewport);
                    views.Add(bimProViewPlan);
                }
            }
            return views;
        }

        /// <summary>
        /// Replaces IsometricViews with what ReadIsoViews returns for the current sheet and grid.
        /// </summary>
        public void ReadIsoViewport()
        {
            IsometricViews = ReadIsoViews(Sheet, SheetGrid, this);
        }
    }
}
