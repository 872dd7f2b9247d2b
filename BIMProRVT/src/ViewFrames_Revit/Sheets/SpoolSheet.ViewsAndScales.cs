/*
 * Builds the assembly views that go on a spool sheet, sets their scales, and finds the sheet's
 * logo image. CreateViews resets and refills PlanViews, ElevationViews and IsometricViews from the
 * settings and skips any entry placed as None. Each elevation is created as an assembly detail
 * section that is oriented, named, given its template, cleared of chosen categories and then given
 * grid cells. SetViewScalesByGridSize reads those lists, so it has to run after CreateViews: it
 * scales each view by its custom boundary or its grid cell span, and boneyard views then take a
 * scale from their own setting or from a sibling view. Failures are logged and added to
 * ErrorMessages or fall back to DefaultViewScale, so one bad view does not stop the sheet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Families;
using ObroLix.Spools;
using BradeLia.Logging;
using BradeLia.Maths;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewFrames.Sheets;
using ViewFrames_Revit.Exceptions;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// Stores a Revit Sheet and its contents
    /// </summary>
    internal partial class SpoolSheet
    {
        #region Internal Methods

        /// <summary>
        /// Reads the logo provided with the IFab logo file path
        /// </summary>
        /// <param name="Sheet"></param>
        /// <param name="spoolSheet"></param>
        /// <param name="logoPathName"></param>
        public static void ReadLogo(ViewSheet Sheet, SpoolSheet spoolSheet, string logoPathName)
        {
            // The document comes from the sheet itself, so the images found below always belong to
            // the model that holds this sheet.
            Document doc = Sheet.Document;

            // Names are compared without folder or extension, so a logo loaded from a different
            // path or format still matches. When logoPathName is blank this stays empty and Logo
            // is left untouched.
            string logoFileName = string.Empty;
            //take only the file name because the in-sheet logo may have a different file path
            if (!string.IsNullOrWhiteSpace(logoPathName)) 
            { logoFileName = System.IO.Path.GetFileNameWithoutExtension(logoPathName); }

            if(!string.IsNullOrWhiteSpace(logoFileName))
            {
                StringComparison comparisonType = StringComparison.InvariantCultureIgnoreCase;

                // Passing the sheet's id limits the collector to raster images shown on this sheet
                // rather than every image in the model.
                List<Element> elements = new FilteredElementCollector(doc, Sheet.Id)
                .OfCategory(BuiltInCategory.OST_RasterImages).ToList();

                foreach (Element element in elements)
                {
                    // The file path lives on the image type, not the placed instance, so each
                    // instance is resolved to its ImageType first. Elements whose type is not an
                    // ImageType are skipped.
                    ImageType imageType = doc.GetElement(element.GetTypeId()) as ImageType;

                    if (imageType != null)
                    {
                        string imageFileName = System.IO.Path.GetFileNameWithoutExtension(imageType.Path);
                        // The match is case-insensitive, so "Logo" and "LOGO.png" count as the
                        // same name. The first match wins and the loop stops.
                        if (logoFileName.Equals(imageFileName, comparisonType))
                        {
                            spoolSheet.Logo = element;
                            break;
                        }
                    }
                }

                //no image with matching name to logo file was matched, assume first image is correct
                if (spoolSheet.Logo == null)
                {
                    // With no name match the first raster image on the sheet is used, or null when
                    // the sheet has none. A Logo set before this call is kept, because this
                    // fallback only runs when Logo is still null.
                    spoolSheet.Logo = elements.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Sets view scales on all views created under one sheet.
        /// </summary>
        /// <remarks>Scales currently set to the Sheet Grid size for a sheet.</remarks>
        public void SetViewScalesByGridSize(SpoolSheetSettings settings)
        {
            // A single try covers all views, so an exception on one view skips every view after it
            // and the boneyard step, leaving one generic error message.
            try
            {
                // Boneyard views go through applyViewScale here too and get a grid scale, which
                // applyBoneyardScale later overwrites.
                foreach (BIMProViewPlan view in this.PlanViews)
                {
                    applyViewScale(view.SketchableView, view.Definition, view.Setting);
                }
                foreach (BIMProViewElevation view in this.ElevationViews)
                {
                    applyViewScale(view.SketchableView, view.Definition, view.Setting);
                }
                foreach (BIMProViewIsometric view in this.IsometricViews)
                {
                    applyViewScale(view.SketchableView, view.Definition, view.Setting);
                }

                // Boneyard scaling runs after every per-view scale is final, because it copies the
                // finished scale of a non-boneyard view. Each list is handled on its own, so plan
                // boneyard views only follow plan views, and so on.
                applyBoneyardScale(this.PlanViews.Select(v => (v.SketchableView, (ViewCreationSettings)v.Setting)));
                applyBoneyardScale(this.ElevationViews.Select(v => (v.SketchableView, (ViewCreationSettings)v.Setting)));
                applyBoneyardScale(this.IsometricViews.Select(v => (v.SketchableView, (ViewCreationSettings)v.Setting)));
            }
            catch (Exception ex)
            {
                this.ErrorMessages.Add("Unable to set scales");
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Sets a single view's scale using the given settings
        /// </summary>
        /// <remarks>
        /// Scale determined by grid.
        /// </remarks>
        /// <param name="sketchableView"></param>
        /// <param name="sheetElementDefinition"></param>
        /// <param name="annotationBuffer">
        ///     Space reserved for annotations; when positive the scale is at least 5
        /// </param>
        public void SetViewScaleByGridSize(
            SketchableView_Revit sketchableView,
            SheetElementDefinition sheetElementDefinition,
            double annotationBuffer)
        {
            try
            {
                // Regenerating first makes the outline read below reflect the view's current
                // state, not a stale one from before earlier edits in the transaction.
                this._uiDoc.Document.Regenerate();
                //ensuring outline change
                UV initialOutlineMin = sketchableView.View.Outline.Min;
                UV initialOutlineMax = sketchableView.View.Outline.Max;
                
                // The private overload does the grid arithmetic. This public wrapper only adds the
                // regenerations, the collapse check and the error fallback.
                setViewScaleByGridSize(sketchableView, sheetElementDefinition, annotationBuffer);

                this._uiDoc.Document.Regenerate();
                
                // When the outline has shrunk to a single point in both U and V after the new
                // scale, the old outline is restored and the view is put back to DefaultViewScale.
                if (ScalarMath.IsAlmostEqualTo(sketchableView.View.Outline.Min.U, sketchableView.View.Outline.Max.U, BradeLia.Maths.Constants.DoublePrecision) &&
                    ScalarMath.IsAlmostEqualTo(sketchableView.View.Outline.Min.V, sketchableView.View.Outline.Max.V, BradeLia.Maths.Constants.DoublePrecision))
                {
                    sketchableView.View.Outline.Min = initialOutlineMin;
                    sketchableView.View.Outline.Max = initialOutlineMax;
                    sketchableView.View.Scale = DefaultViewScale;
                }

                // A final regeneration makes any restored outline and scale take effect before the
                // caller reads the view again.
                this._uiDoc.Document.Regenerate();

            }
            catch (Exception ex)
            {
                //default scale
                sketchableView.View.Scale = DefaultViewScale;

                // The error is only logged. Unlike the sheet-level methods, nothing is added to
                // ErrorMessages here, so the user does not see this fallback in that list.
                string errorMessage = "Not enough room on sheet.\n" +
                    $"Unable to set scale for {sketchableView.View.Name}." +
                    $"\nUsing default scale of {DefaultViewScale}.";
                Log.Instance.Error(ex, errorMessage);
            }
        }

        /// <summary>
        /// Routes one view to the right scaling rule. Null views, definitions or settings are
        /// ignored.
        /// </summary>
        private void applyViewScale(SketchableView_Revit sketchableView, SheetElementDefinition definition, ViewCreationSettings setting)
        {
            if (sketchableView?.View == null || definition == null || setting == null)
            {
                return;
            }

            // A view with a named template that was not applied as a one-time copy is left at its
            // current scale. Only "<None>" or an applied template lets scaling go ahead.
            if (!setting.ViewTemplateName.Equals("<None>") && !setting.ApplyViewTemplate)
            {
                return;
            }

            if (setting.Placement == SheetPositionType.Custom)
            {
                // Custom placements are scaled against the dragged boundary in the setting, not
                // against grid cells.
                setViewScaleByCustomBoundary(sketchableView, setting);
                return;
            }

            // A buffer of 0 is passed, so the minimum scale of 5 in the grid calculation never
            // applies on this path.
            SetViewScaleByGridSize(sketchableView, definition, 0);
        }

        /// <summary>
        /// Gives every boneyard view in one list a scale. It uses the view's own BoneyardScale when
        /// set and otherwise the scale of the first gridded view.
        /// </summary>
        private void applyBoneyardScale(IEnumerable<(SketchableView_Revit SketchableView, ViewCreationSettings Setting)> views)
        {
            // The sequence is materialised once because it is scanned twice, first for the source
            // and then for the boneyard views.
            List<(SketchableView_Revit SketchableView, ViewCreationSettings Setting)> viewList = views.ToList();
            // The source is the first view that has a Revit view and is neither Boneyard nor
            // Custom. A view whose Setting is null also qualifies, because the null-lifted
            // comparisons are true.
            var sourceView = viewList
                .FirstOrDefault(v => v.SketchableView?.View != null &&
                                     v.Setting?.Placement != SheetPositionType.Boneyard &&
                                     v.Setting?.Placement != SheetPositionType.Custom);
            // When nothing qualifies, FirstOrDefault returns the default tuple, whose
            // SketchableView is null, so the list's boneyard views keep the grid scale they got
            // earlier.
            if (sourceView.SketchableView == null)
            {
                return;
            }

            // Read once, before the loop, so all boneyard views in the list share the same source
            // value.
            int boneyardSourceScale = sourceView.SketchableView.View.Scale;
            foreach (var view in viewList.Where(v =>
                         v.SketchableView?.View != null &&
                         v.Setting?.Placement == SheetPositionType.Boneyard))
            {
                view.SketchableView.View.Scale = view.Setting?.BoneyardScale ?? boneyardSourceScale;
            }
        }

        /// <summary>
        /// Picks the smallest whole scale that makes the view fit inside the custom rectangle
        /// MinX..MaxX by MinY..MaxY. Any missing bound leaves the scale unchanged.
        /// </summary>
        private void setViewScaleByCustomBoundary(SketchableView_Revit sketchableView, ViewCreationSettings setting)
        {
            if (setting?.MinX == null || setting.MaxX == null || setting.MinY == null || setting.MaxY == null)
            {
                return;
            }

            try
            {
                double boundaryWidth = setting.MaxX.Value - setting.MinX.Value;
                double boundaryHeight = setting.MaxY.Value - setting.MinY.Value;
                // A zero or inverted rectangle would give infinite or negative ratios, so the
                // current scale is kept instead.
                if (boundaryWidth <= 0 || boundaryHeight <= 0)
                {
                    return;
                }

                XYZ viewSize = ViewUtils.CalculateSizeOnView(sketchableView.View);
                // Each ratio is the model size divided by the room on the sheet. For example, a
                // view 10 wide in a boundary 0.5 wide gives 20, so scale 1:20 is the least that
                // fits horizontally.
                double xRatio = viewSize.X / boundaryWidth;
                double yRatio = viewSize.Y / boundaryHeight;

                int xScale = Convert.ToInt32(Math.Ceiling(xRatio));
                // A ratio within 0.01 of a whole number is bumped one step so the view is not
                // drawn edge to edge. For example, 20.0 and 19.995 both become 21, while 19.5
                // becomes 20.
                if (Math.Abs(xScale - xRatio) <= 0.01)
                {
                    xScale++;
                }

                int yScale = Convert.ToInt32(Math.Ceiling(yRatio));
                if (Math.Abs(yScale - yRatio) <= 0.01)
                {
                    yScale++;
                }

                // A ratio of 0 already becomes 1 through the bump above, so these clamps only
                // catch negative ratios, which Revit would not accept as a scale.
                if (xScale <= 0) { xScale = 1; }
                if (yScale <= 0) { yScale = 1; }

                // The axis with the larger ratio needs the larger scale, and that scale also fits
                // the other axis.
                sketchableView.View.Scale = xRatio > yRatio ? xScale : yScale;
            }
            catch (Exception ex)
            {
                // On any failure the view falls back to DefaultViewScale and the reason is only
                // logged.
                sketchableView.View.Scale = DefaultViewScale;
                Log.Instance.Error(
                    ex,
                    $"Unable to set custom boundary scale for {sketchableView.View.Name}. Using default scale of {DefaultViewScale}.");
            }
        }

        /// <summary>
        /// Scales a view to fit the block of grid cells its definition covers, less the
        /// definition's extra width and height and the annotation buffer.
        /// </summary>
        private void setViewScaleByGridSize(
            SketchableView_Revit sketchableView,
            SheetElementDefinition sheetElementDefinition, double annotationBuffer)
        {
            // A definition without cells is given the whole title-block area. This writes the
            // cells into the shared definition, so later users see the new cells.
            if (sheetElementDefinition.TopRightCell == null || sheetElementDefinition.BottomLeftCell == null)
            {
                sheetElementDefinition.TopRightCell = this.SheetGrid[this.SheetGrid.TitleBlockColumnRight, this.SheetGrid.TitleBlockRowTop];
                sheetElementDefinition.BottomLeftCell = this.SheetGrid[this.SheetGrid.TitleBlockColumnLeft, this.SheetGrid.TitleBlockRowBottom];
            }
            // The grid may have no cell at those indices, and then the view keeps its scale.
            if (sheetElementDefinition.TopRightCell == null || sheetElementDefinition.BottomLeftCell == null)
            {
                return;
            }

            XYZ viewSize = ViewUtils.CalculateSizeOnView(sketchableView.View);

            // The span includes both end cells. For example, columns 2 to 5 give 4 columns, and
            // with ColumnWidth 0.1 that is 0.4 wide. Height is worked out the same way from the
            // rows.
            double gridWidth = (sheetElementDefinition.TopRightCell.ColumnIndex + 1 - sheetElementDefinition.BottomLeftCell.ColumnIndex) * sheetElementDefinition.SheetGrid.ColumnWidth;

            double gridHeight = (sheetElementDefinition.TopRightCell.RowIndex + 1 - sheetElementDefinition.BottomLeftCell.RowIndex) * sheetElementDefinition.SheetGrid.RowHeight;

            // With AdditionalWidth 0.05 and a buffer of 0, the room is 0.35, so a view 7 wide
            // gives xRatio 20. That ceils to 20, and the near-integer bump makes it 21.
            double xRatio = viewSize.X / (gridWidth - sheetElementDefinition.AdditionalWidth - annotationBuffer);
            double yRatio = viewSize.Y / (gridHeight - sheetElementDefinition.AdditionalHeight - annotationBuffer);

            int x;

            // When the width available is exactly zero the division gives infinity, and the scale
            // is set to 12 instead of converting infinity. Only the x ratio has this guard.
            if (Double.IsInfinity(xRatio))
            {
                x = 12;
            }
            else
            {
                x = Convert.ToInt32(Math.Ceiling(xRatio));
                if (Math.Abs(x - xRatio) <= 0.01)
                { x++; }
            }

            int y = Convert.ToInt32(Math.Ceiling(yRatio));
            if (Math.Abs(y - yRatio) <= 0.01)
            { y++; }

            // A zero view size gives a ratio of 0, which the bump already turns into 1. These
            // checks keep any remaining 0 from reaching View.Scale.
            if (x == 0)
            { x = 1; }
            if (y == 0)
            { y = 1; }

            int newScale = 0;
            // The axis with the larger ratio needs more reduction, so its scale is used for both
            // axes.
            if (xRatio > yRatio)
            { newScale = x; }
            else
            { newScale = y; }

            // When annotations reserve space, scales under 5 are raised to 5. For example, a
            // computed 3 becomes 5.
            if (annotationBuffer > 0 && newScale < 5)
            { newScale = 5; }

            sketchableView.View.Scale = newScale;

        }

        /// <summary>
        /// Creates the Views on the Sheet
        /// </summary>
        /// <param name="settings"></param>
        public void CreateViews(SpoolSheetSettings settings)
        {
            // Schedule templates are looked up once and shared by both bill-of-material lookups.
            List<ViewSchedule> viewSchedules = ViewUtils.GetViewScheduleTemplates(this.Sheet.Document);

            // The id keeps InvalidElementId when the name is "<None>". Otherwise it is the first
            // schedule template whose name matches exactly and case-sensitively, or null when none
            // matches.
            ElementId bomViewTemplateElementId = ElementId.InvalidElementId;
            if (settings.BomViewTemplateName != "<None>")
            {
                bomViewTemplateElementId = viewSchedules.FirstOrDefault(p => p.IsTemplate && p.Name == settings.BomViewTemplateName)?.Id;
            }

            ElementId secondBomViewTemplateElementId = ElementId.InvalidElementId;
            if (settings.SecondBomViewTemplateName != "<None>")
            {
                secondBomViewTemplateElementId = viewSchedules.FirstOrDefault(p => p.IsTemplate && p.Name == settings.SecondBomViewTemplateName)?.Id;
            }

            // The lists are replaced on each call, so earlier wrappers are dropped, and the Revit
            // views already made are not removed from the model.
            this.PlanViews = new List<BIMProViewPlan>();
            this.ElevationViews = new List<BIMProViewElevation>();
            this.IsometricViews = new List<BIMProViewIsometric>();
            // create plan views
            foreach (var viewCreationPlanSetting in settings.PlanViewSettings)
            {

                // A None placement means the user does not want this view, so no Revit view is
                // created for it.
                if (viewCreationPlanSetting.Placement == SheetPositionType.None)
                { continue; }

                // Creation methods return null on failure after logging. Only views that were
                // actually created are kept, so later scaling never sees a missing entry.
                BIMProViewPlan newView = this.createPlanView(viewCreationPlanSetting, settings.NorthArrowSize, true);

                if (newView != null)
                {
                    this.PlanViews.Add(newView);

                }
            }

            // create elevation views
            foreach (var viewCreationElevationSetting in settings.ElevationViewSettings)
            {

                if (viewCreationElevationSetting.Placement == SheetPositionType.None)
                { continue; }

                // true is passed for hideInsulation, so elevations made here always add the second
                // group of categories to the hide list.
                BIMProViewElevation newView = this.createElevationView(viewCreationElevationSetting, true);

                if (newView != null)
                {
                    this.ElevationViews.Add(newView);
                }
            }
            // create isometric views
            foreach (var viewCreationIsometricSetting in settings.IsometricViewSettings)
            {

                if (viewCreationIsometricSetting.Placement == SheetPositionType.None)
                { continue; }

                BIMProViewIsometric newView = this.createIsoView(viewCreationIsometricSetting, true);

                if (newView != null)
                {
                    this.IsometricViews.Add(newView);
                }
            }
        }

        /// <summary>
        /// Creates a single elevation view with the given setting. Returns
        /// the view for assignment.
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="hideInsulation"></param>
        /// <returns></returns>
        private BIMProViewElevation createElevationView(
            ViewCreationElevationSetting setting, bool hideInsulation)
        {
            // Stays null unless every step succeeds, which signals failure to CreateViews.
            BIMProViewElevation newView = null;

            try
            {
                Document doc = this.Sheet.Document;
                //get list of categories to hide from view in preferred order
                List<BuiltInCategory> categories = new List<BuiltInCategory>
                {
                    (BuiltInCategory)(-2000278),
                    (BuiltInCategory)(-2000200),
                    (BuiltInCategory)(-2000711),
                    (BuiltInCategory)(-2001260),
                };
                // These six categories are added only when hideInsulation is set. The four above
                // are always candidates.
                if (hideInsulation)
                {
                    categories.Add((BuiltInCategory)(-2008198));
                    categories.Add((BuiltInCategory)(-2008220));
                    categories.Add((BuiltInCategory)(-2008221));
                    categories.Add((BuiltInCategory)(-2008123));
                    categories.Add((BuiltInCategory)(-2008124));
                    categories.Add((BuiltInCategory)(-2008122));
                }

                // get worksets in model
                List<Workset> WorksetList = new FilteredWorksetCollector(doc).ToList();
                
                // set the orientation of the new and create it
                AssemblyDetailViewOrientation orientation = AssemblyDetailViewOrientation.ElevationBack;
                // Any error while picking the orientation, including the assembly direction lookup
                // for BestFit or PerpendicularElevation, becomes a ViewSheetOrientationException
                // so its specific message reaches ErrorMessages.
                try
                {                    
                    // Each fixed choice maps to one assembly orientation. HorizontalOnSheet,
                    // VerticalOnSheet and any other value fall to ElevationBack, and the section
                    // is rotated afterwards.
                    switch (setting.Orientation)
                    {
                        case ViewOrientationOptions.Front:
                            orientation = AssemblyDetailViewOrientation.DetailSectionB;
                            break;
                        case ViewOrientationOptions.Back:
                            orientation = AssemblyDetailViewOrientation.HorizontalDetail;
                            break;
                        case ViewOrientationOptions.Right:
                            orientation = AssemblyDetailViewOrientation.DetailSectionA;
                            break;
                        case ViewOrientationOptions.Left:
                            orientation = AssemblyDetailViewOrientation.ElevationBack;
                            break;
                        case ViewOrientationOptions.BestFit:
                            orientation = this.getAssemblyOrientation(true);
                            break;
                        case ViewOrientationOptions.PerpendicularElevation:
                            orientation = this.getAssemblyOrientation(false);
                            break;
                        default:
                            orientation = AssemblyDetailViewOrientation.ElevationBack;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw new ViewSheetOrientationException(
                        $"View orientation \"{setting.Orientation}\" can not be created.", ex);
                }

                // The section is built around the spool's assembly, so it frames only that
                // assembly.
                ViewSection sectionView = AssemblyViewUtils.CreateDetailSection(
                    doc, this.SpoolAssembly.Assembly.Id, orientation);

                // Detail Section cannot have View Templates applied in creation of view, set to none
                if(sectionView.ViewTemplateId != ElementId.InvalidElementId)
                { sectionView.ViewTemplateId = ElementId.InvalidElementId; }

                // The name comes from the assembly plus the setting's title suffix, which keeps
                // each elevation on the same assembly apart.
                sectionView.Name = SpoolHelpers_Revit.GetViewName(this.SpoolAssembly.Assembly, setting.TitleSuffix);
                
                // Views are rotated here to reflect assembly
                // length direction in view.
                ViewUtils.RotateSectionToAssemblyLength(
                    sectionView, this.SpoolAssembly, setting.Orientation);

                // The category is hidden only for the four fixed sides. The on-sheet orientations
                // and the two direction-based ones keep it visible.
                if (setting.Orientation != ViewOrientationOptions.HorizontalOnSheet && setting.Orientation != ViewOrientationOptions.VerticalOnSheet &&
                    setting.Orientation != ViewOrientationOptions.BestFit && setting.Orientation != ViewOrientationOptions.PerpendicularElevation)
                {
                    sectionView.SetCategoryHidden(new ElementId((BuiltInCategory)(-2000537)), true);
                }

                //get templates
                ElementId viewTemplateId = new FilteredElementCollector(doc)
                    .OfClass(typeof(View))
                    .Cast<View>().ToList()
                    .FirstOrDefault(p => p.Name.Equals(setting.ViewTemplateName, 
                    StringComparison.InvariantCultureIgnoreCase))?.Id;
                if (viewTemplateId == null)
                { viewTemplateId = ElementId.InvalidElementId; }

                View template = doc.GetElement(viewTemplateId) as View;
                bool applyViewTemplate = setting.ApplyViewTemplate;
                // Applying copies the template's settings into the view once and leaves it
                // editable. Otherwise the template is attached as ViewTemplateId and stays linked.
                if (template != null && applyViewTemplate)
                {
                    sectionView.ApplyViewTemplateParameters(template);
                }
                else if (template != null && !applyViewTemplate)
                {
                    sectionView.ViewTemplateId = template.Id;
                }

                // Category and workset edits run only when the view has no linked template. A view
                // with a linked template skips them.
                if (template == null || (template != null && applyViewTemplate))
                {
                    //set view scale to 1 and detail level to fine for element check
                    sectionView.Scale = 1;
                    // Scale 1 and Fine detail are set and the model is regenerated before the
                    // element check, so the collector below counts elements against the view's
                    // current state.
                    sectionView.DetailLevel = ViewDetailLevel.Fine;
                    doc.Regenerate();

                    // check if each category has elements in view
                    List<BuiltInCategory> catForHide = new List<BuiltInCategory>();
                    // A category is hidden only if the view allows it and at least one non-type
                    // element of it is visible in the section.
                    foreach (BuiltInCategory cat in categories)
                    {
                        ElementId catId = new ElementId(cat);
                        if (sectionView.CanCategoryBeHidden(catId))
                        {
                            IEnumerable<Element> elements = new FilteredElementCollector(doc, sectionView.Id).OfCategory(cat).WhereElementIsNotElementType().ToElements();
                            if (elements.Any())
                            {
                                sectionView.SetCategoryHidden(catId, true);
                                catForHide.Add(cat);
                            }
                        }
                    }

                    doc.Regenerate();

                    BoundingBoxUV outline = sectionView.Outline;

                    // Turn off annotations for elevation views found in app settings
                    foreach (BuiltInCategory cat in categories)
                    {
                        ElementId catId = new ElementId(cat);
                        if (sectionView.CanCategoryBeHidden(catId))
                        {
                            sectionView.SetCategoryHidden(catId, true);
                        }
                    }

                    // Show all worksets
                    foreach (Workset workset in WorksetList)
                    {
                        if (workset != null && workset.IsValidObject && workset.Id != WorksetId.InvalidWorksetId)
                        {
                            sectionView.SetWorksetVisibility(workset.Id, WorksetVisibility.Visible);
                        }
                    }

                    //hide iso annotation category names
                    List<string> excludedCategoryNames = new List<string>
                    {
                        "RalriNo_IsoDimension"
                    };
                    if (excludedCategoryNames != null && excludedCategoryNames.Count > 0)
                    {
                        List<Category> catsFromDocument = new List<Category>();
                        // Only subcategories are searched, by exact name, across every category in
                        // the document. Each match is hidden in the view.
                        foreach (Category docCat in doc.Settings.Categories)
                        {
                            foreach (Category subCat in docCat.SubCategories)
                            {
                                if (excludedCategoryNames.Contains(subCat.Name))
                                {
                                    catsFromDocument.Add(subCat);
                                }
                            }
                        }
                        foreach (Category cat in catsFromDocument)
                        {
                            sectionView.SetCategoryHidden(cat.Id, true);
                        }
                    }
                }

                // No extra element is passed in the last slot. The definition records the sheet,
                // grid, placement and section that the scaling code reads later.
                var sheetElementDefinition = new SheetElementDefinition(
                    this.Sheet, this.SheetGrid, setting.Placement, sectionView, null);

                // Cells are assigned here, before the wrapper is built, so SetViewScalesByGridSize
                // later finds TopRightCell and BottomLeftCell already set for gridded placements.
                this.ComputeCellsAndAssignContents(sheetElementDefinition, setting);

                // The sketchable view is anchored on the assembly's center point.
                newView = new BIMProViewElevation(
                    new SketchableView_Revit(sectionView, this.SpoolAssembly.Center), sheetElementDefinition, setting);
            }
            catch (ViewSheetOrientationException ex)
            {
                // Orientation failures keep their own message for the user, and any other failure
                // is recorded generically. In both cases null is returned and the view is skipped.
                Log.Instance.Error(ex);
                this.ErrorMessages.Add(ex.Message);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                this.ErrorMessages.Add("Unable to create Elevation View");
            }
            return newView;
        }

        /// <summary>
        /// Computes size of view based on grid size and adds the sheet element
        /// to the sheet grid.
        /// </summary>
        /// <param name="definition"></param>
        /// <param name="setting"></param>
        private void ComputeCellsAndAssignContents(SheetElementDefinition definition, ViewCreationSettings setting)
        {
            // for Custom Placement, sheet element definition is created using drag coordinates
            if (setting.Placement == SheetPositionType.Custom && setting.MinX != null && setting.MaxX != null && setting.MinY != null && setting.MaxY != null)
            {
                // A Custom view with all four bounds gets no grid cells and keeps IsCalculatedSize
                // as it was. It is later scaled by its boundary instead.
                return;
            }

            // currently using the shortest sheet element for sizing of the spool view

            // calculation of size of inital view based on min Title Block Width
            // and Height
            int numberOfColumns = 0;
            // The counts are the ceiling of fixed lengths divided by a grid dimension. For
            // example, with RowHeight 0.1, 0.2499.../0.1 ≈ 2.4999 gives 3. A NaN dimension leaves
            // the count at 0.
            if (!Double.IsNaN(this.SheetGrid.RowHeight))
            {
                numberOfColumns = Convert.ToInt32(
                    Math.Ceiling(0.24999999990000002 / this.SheetGrid.RowHeight));
            }

            int numberOfRows = 0;
            if (!Double.IsNaN(this.SheetGrid.ColumnWidth))
            {
                // With ColumnWidth 0.1, 0.4166.../0.1 ≈ 4.1667 gives 5.
                numberOfRows = Convert.ToInt32(
                    Math.Ceiling(0.41666666650000006 / this.SheetGrid.ColumnWidth));
            }            

            // Compute the cell bounds and assign the element grip to the sheet
            this.SheetGrid.AssignContents(definition, numberOfColumns, numberOfRows);

            // only want to check if new size still fits on sheet if view size is computed
            definition.IsCalculatedSize = true;
        }

        /// <summary>
        /// Returns DetailViewOrientation depending on if user chose Best Fit or
        /// Perpendicular Elevation for the assembly's Length Direction
        /// </summary>
        /// <param name="isBestFit"></param>
        /// <returns></returns>
        private AssemblyDetailViewOrientation getAssemblyOrientation(bool isBestFit)
        {
            //get max direction from spoolAssembly
            XYZ assemblyDirection = ViewUtils.GetPrimaryDirection(this.SpoolAssembly);

            //get for each direction X or Y
            double absXOrientation = Math.Abs(assemblyDirection.X);
            // Only the horizontal components are compared, so any vertical part of the assembly
            // direction has no effect.
            double absYOrientation = Math.Abs(assemblyDirection.Y);

            // Perpendicular mode returns the opposite of best fit. For example, a direction of
            // (0.8, 0.6, 0) gives DetailSectionB here and ElevationBack in best fit.
            if (!isBestFit)
            {
                // Ties, such as an exact diagonal or a purely vertical assembly with both
                // components 0, go to ElevationBack in perpendicular mode.
                if (absXOrientation > absYOrientation)
                {
                    return AssemblyDetailViewOrientation.DetailSectionB;
                }
                return AssemblyDetailViewOrientation.ElevationBack;
            }

            //If true, then is going along X axis
            if (absXOrientation > absYOrientation)
            {
                return AssemblyDetailViewOrientation.ElevationBack;
            }
            else
            {
                // In best-fit mode, ties and directions mostly along Y go to DetailSectionB.
                return AssemblyDetailViewOrientation.DetailSectionB;
            }

        }
        #endregion
    }
}
