/*
 * Builds the sheet's assembly views and sizes them to the sheet grid. ReadLogo picks the sheet's
 * logo image. CreateViews clears and refills PlanViews, ElevationViews and IsometricViews from the
 * settings, turning each placed setting into a view model that holds a Revit view and a
 * SheetElementDefinition with its grid cells. SetViewScalesByGridSize then walks those lists, so
 * it has to run after CreateViews. For each view it works out an integer scale from the ratio of
 * the view's model size to its cell area. Most failures are logged and added to ErrorMessages, and
 * the method carries on or returns null.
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
using Document = Autodesk.Revit.DB.Document;

namespace ViewFrames_Revit.Sheets
{
    internal partial class SpoolSheet
    {
        #region Constructors        
        /// <summary>
        /// Matches raster images on the sheet to the logo file by comparing file names without
        /// extensions, ignoring case. For example, "logo.png" matches an image type whose path ends
        /// in "LOGO.jpg". The first match is stored in spoolSheet.Logo. If logoPathName is blank,
        /// nothing is assigned.
        /// </summary>
        public static void ReadLogo(ViewSheet Sheet, SpoolSheet spoolSheet, string logoPathName)
        {
            Document doc = Sheet.Document;

            string logoImageName = string.Empty;
            if (!string.IsNullOrWhiteSpace(logoPathName))
            {
                logoImageName = System.IO.Path.GetFileNameWithoutExtension(logoPathName);
            }
            if (!string.IsNullOrWhiteSpace(logoImageName))
            {
                StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
                // Passing the sheet's id limits the collector to raster images in that sheet view,
                // not the whole document.
                List<Element> imageInstances = new FilteredElementCollector(doc, Sheet.Id).OfCategory(BuiltInCategory.OST_RasterImages)
                    .ToList();
                foreach (Element instance in imageInstances)
                {
                    // Elements whose type does not resolve to an ImageType are skipped and can
                    // only be picked by the fallback below.
                    ImageType imageType = doc.GetElement(instance.GetTypeId()) as ImageType;

                    if (imageType != null)
                    {

                        string imageTypeName = System.IO.Path.GetFileNameWithoutExtension(imageType.Path);

                        if (logoImageName.Equals(imageTypeName, comparison))
                        {
                            spoolSheet.Logo = instance;
                            break;
                        }
                    }
                }

                // The fallback runs only while Logo is still null, so a match, or a logo set
                // before this call, is kept. With no raster images on the sheet, FirstOrDefault
                // leaves Logo null.
                if (spoolSheet.Logo == null)
                {
                    spoolSheet.Logo = imageInstances.FirstOrDefault();
                }
            }
        }
        #endregion
        /// <summary>
        /// The same filter runs over all three view lists, each time with a zero annotation buffer.
        /// One exception that escapes aborts the remaining views and adds a single "Unable to set
        /// scales" message. Failures inside SetViewScaleByGridSize are caught there and don't reach
        /// this catch.
        /// </summary>
        public void SetViewScalesByGridSize(SpoolSheetSettings settings)
        {
            try
            {

                foreach (ValteZoViewPlan view in PlanViews)
                {
                    if (view.SketchableView != null && view.SketchableView.View != null && view.Definition != null)
                    {
                        // The test reduces to this: either no template is named, or the named
                        // template is applied by copying its parameters. Views that link a
                        // template by id are skipped.
                        if (view.Setting.ViewTemplateName.Equals("<None>") || (!view.Setting.ViewTemplateName.Equals("<None>") && view.Setting.ApplyViewTemplate))
                        {
                            SetViewScaleByGridSize(view.SketchableView, view.Definition, 0);
                        }
                    }
                }
                foreach (ValteZoViewElevation view in ElevationViews)
                {
                    if (view.SketchableView != null && view.SketchableView.View != null && view.Definition != null)
                    {
                        if (view.Setting.ViewTemplateName.Equals("<None>") || (!view.Setting.ViewTemplateName.Equals("<None>") && view.Setting.ApplyViewTemplate))
                        {
                            SetViewScaleByGridSize(view.SketchableView, view.Definition, 0);
                        }
                    }
                }
                foreach (ValteZoViewIsometric view in IsometricViews)
                {
                    if (view.SketchableView != null && view.SketchableView.View != null && view.Definition != null)
                    {
                        if (view.Setting.ViewTemplateName.Equals("<None>") || (!view.Setting.ViewTemplateName.Equals("<None>") && view.Setting.ApplyViewTemplate))
                        {
                            SetViewScaleByGridSize(view.SketchableView, view.Definition, 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessages.Add("Unable to set scales");
                Log.Instance.Error(ex);
            }
        }
        /// <summary>
        /// Regenerates before and after scaling so Outline reflects the current model. If the new
        /// outline has collapsed to a point within 1e-6 on both U and V, it restores the captured
        /// corners and falls back to DefaultViewScale. An exception also sets DefaultViewScale.
        /// That exception is logged only, not added to ErrorMessages, so the caller's loop
        /// continues.
        /// </summary>
        public void SetViewScaleByGridSize(SketchableView_Revit sketchableView, SheetElementDefinition sheetElementDefinition, double annotationBuffer)
        {
            try
            {
                
                _uiDoc.Document.Regenerate();
                // The corners are captured before scaling so they can be put back if the scaled
                // outline turns out degenerate.
                var initialMin = sketchableView.View.Outline.Min;
                var initialMax = sketchableView.View.Outline.Max;

                setViewScaleByGridSize(sketchableView, sheetElementDefinition, annotationBuffer);
                _uiDoc.Document.Regenerate();
                if (sketchableView.View.Outline.Min.U.IsAlmostEqualTo
                        (sketchableView.View.Outline.Max.U, 0.000001)
                    && sketchableView.View.Outline.Min.V.IsAlmostEqualTo
                        (sketchableView.View.Outline.Max.V, 0.000001))
                {
                    sketchableView.View.Outline.Min = initialMin;
                    sketchableView.View.Outline.Max = initialMax;
                    sketchableView.View.Scale = DefaultViewScale;
                }
                _uiDoc.Document.Regenerate();
            }
            catch (Exception ex)
            {
                sketchableView.View.Scale = DefaultViewScale;
                string exMessage = "Not enough room on sheet.\n" +
                    "Unable to set scale for " + sketchableView.View.Name + "." +
                    string.Format("\nUsing default scale of {0}.", DefaultViewScale);
                Log.Instance.Error(ex, exMessage);

            }
        }

        /// <summary>
        /// Divides the view's required model size by the sheet width and height its grid cells
        /// give, less AdditionalWidth/AdditionalHeight and the annotation buffer. For example, a
        /// size of 2.0, three columns of 0.1, AdditionalWidth 0.05 and buffer 0 give 2.0 / 0.25 =
        /// 8. The ceiling is 8, and because it is within 0.01 of the ratio, the scale becomes 9.
        /// </summary>
        private void setViewScaleByGridSize(SketchableView_Revit sketchableView, SheetElementDefinition sheetElementDefinition, double annotationBuffer)
        {
            XYZ requiredOutlinePatch = ViewUtils.CalculateSizeOnView(sketchableView.View);

            // A cell span is counted inclusively, so the width is (top column + 1 - bottom column)
            // * column width. For columns 1..3 with a 0.1 column width, that is 3 * 0.1 = 0.3.
            double gridScaledRequiredSizeX = (sheetElementDefinition.TopRightCell.ColumnIndex + 1 - sheetElementDefinition.BottomLeftCell.ColumnIndex) * sheetElementDefinition.SheetGrid.ColumnWidth;
            // Rows follow the same inclusive count as columns.
            double gridScaledRequiredSizeY = (sheetElementDefinition.TopRightCell.RowIndex + 1 - sheetElementDefinition.BottomLeftCell.RowIndex) * sheetElementDefinition.SheetGrid.RowHeight;

            // A zero denominator with a positive size gives Infinity. An area smaller than the
            // deductions gives a negative ratio. For Y, an infinite ratio makes Convert.ToInt32
            // throw OverflowException, which SetViewScaleByGridSize answers with DefaultViewScale.
            double ratioX = requiredOutlinePatch.X / (gridScaledRequiredSizeX - sheetElementDefinition.AdditionalWidth - annotationBuffer);
            double ratioY = requiredOutlinePatch.Y / (gridScaledRequiredSizeY - sheetElementDefinition.AdditionalHeight - annotationBuffer);

            //Max View Scale fits the view inside the allocated area.
            int scaleX;
            if (double.IsInfinity(ratioX)) // Ratio x will be Infinity when the ColumnWidth is too small to fit the entire width on the sheet.
            {
                // X alone has an infinity guard. Since Infinity > ratioY, the fixed 12 becomes the
                // final scale unless ratioY is infinite too.
                scaleX = 12;
            }
            else
            {
                scaleX = Convert.ToInt32(Math.Ceiling(ratioX));
                // A ratio that is already nearly whole gets one extra step. For example, 7.995
                // ceilings to 8, the difference is 0.005, so 9 is used. 7.5 ceilings to 8, the
                // difference is 0.5, so it stays 8.
                if (Math.Abs(scaleX - ratioX) <= 0.01)//handle inconsistent rounding issues
                {
                    scaleX += 1;
                }
            }
            int scaleY = Convert.ToInt32(Math.Ceiling(ratioY));
            if (Math.Abs(scaleY - ratioY) <= 0.01)//handle inconsistent rounding issues
            {
                scaleY += 1;
            }
            // Zero comes from ratios between -1 and -0.01, where the ceiling is 0 and no bump
            // applies. Only zero is replaced here; scales from ratios of -1 or below pass through
            // unchanged.
            if(scaleX == 0)
            {
                scaleX = 1;
            }
            if (scaleY == 0)
            {
                scaleY = 1;
            }
            int scale = 0;

            // The axis with the larger ratio governs, so both dimensions fit. For example, ratioX
            // 8.3 and ratioY 4.1 give scaleX 9 and scaleY 5, and 9 is used. On a tie, Y wins.
            if (ratioX > ratioY)
            {
                scale = scaleX;
            }
            else
            {
                scale = scaleY;
            }
            // Any positive annotation buffer raises the scale to at least 5.
            if(annotationBuffer > 0 && scale<5)
            {
                scale = 5;
            }
            sketchableView.View.Scale = scale;
        }
        /// <summary>
        /// Looks up two schedule templates by name, skipping "&lt;None&gt;". A name that matches no
        /// template yields a null id through ?.Id. The method then replaces the three view lists
        /// with new empty ones and builds a view for every setting whose Placement is not None.
        /// Creators return null on failure after logging, and those entries are left out. Any view
        /// models from an earlier call are dropped.
        /// </summary>
        public void CreateViews(SpoolSheetSettings settings)
        {
            #region Get ViewSchedules
            List<ViewSchedule> schedules = ViewUtils.GetViewScheduleTemplates(Sheet.Document);

            ElementId BomTemplateId = ElementId.InvalidElementId;
            if (settings.BomViewTemplateName != "<None>")
            {
                BomTemplateId = schedules.FirstOrDefault(p => (p.IsTemplate && p.Name == settings.BomViewTemplateName))?.Id;
            }
            ElementId SecondBomTemplateId = ElementId.InvalidElementId;
            if (settings.SecondBomViewTemplateName != "<None>")
            {
                SecondBomTemplateId = schedules.FirstOrDefault(p => (p.IsTemplate && p.Name == settings.SecondBomViewTemplateName))?.Id;
            }
            #endregion
            PlanViews = new List<ValteZoViewPlan>();
            ElevationViews = new List<ValteZoViewElevation>();
            IsometricViews = new List<ValteZoViewIsometric>();
            #region Plan Views
            foreach (ViewCreationPlanSetting settingPlan in settings.PlanViewSettings)
            {
                if (settingPlan.Placement != SheetPositionType.None)
                {
                    ValteZoViewPlan view = createPlanView(settingPlan, settings.NorthArrowSize, true);
                    if (view != null)
                    {
                        PlanViews.Add(view);
                    }
                }
            }
            #endregion

            #region Elevation Views
            foreach (ViewCreationElevationSetting settingElevation in settings.ElevationViewSettings)
            {
                if (settingElevation.Placement != SheetPositionType.None)
                {
                    ValteZoViewElevation view = createElevationView(settingElevation, true);
                    if (view != null)
                    {
                        ElevationViews.Add(view);
                    }
                }
            }
            #endregion
            #region Isometric Views
            foreach (ViewCreationIsometricSetting settingIso in settings.IsometricViewSettings)
            {
                if (settingIso.Placement != SheetPositionType.None)
                {
                    ValteZoViewIsometric view = createIsoView(settingIso, true);
                    if (view != null)
                    {
                        IsometricViews.Add(view);
                    }
                }
            }
            #endregion

        }

        /// <summary>
        /// Creates an assembly detail section in the chosen orientation, then names it and rotates
        /// it along the assembly. It resets visibility, applies or links a template, reserves grid
        /// cells and wraps everything in a ValteZoViewElevation. Any failure is logged and added to
        /// ErrorMessages, and the method returns null.
        /// </summary>
        private ValteZoViewElevation createElevationView(ViewCreationElevationSetting setting, bool hideInsulation)
        {
            
            ValteZoViewElevation viewModel = null;
            try
            {
                Document doc = Sheet.Document;

                // These categories are hidden in the default-settings block below; hideInsulation
                // appends six more.
                List<BuiltInCategory> builtInCategories = new List<BuiltInCategory> { (BuiltInCategory)(-2000278), (BuiltInCategory)(-2000200), (BuiltInCategory)(-2000711), (BuiltInCategory)(-2001260) };
                if (hideInsulation)
                {
                    builtInCategories.Add((BuiltInCategory)(-2008198));
                    builtInCategories.Add((BuiltInCategory)(-2008220));
                    builtInCategories.Add((BuiltInCategory)(-2008221));
                    builtInCategories.Add((BuiltInCategory)(-2008123));
                    builtInCategories.Add((BuiltInCategory)(-2008124));
                    builtInCategories.Add((BuiltInCategory)(-2008122));
                }
                // Worksets are collected up front so that each one can be made visible in the new
                // view later.
                List<Workset> worksets = new FilteredWorksetCollector(doc).ToList();

                AssemblyDetailViewOrientation orientation = AssemblyDetailViewOrientation.ElevationOrientedLeft;
                try
                {
                    // HorizontalOnSheet, VerticalOnSheet and any other unlisted value fall to the
                    // default Left orientation.
                    switch (setting.Orientation)
                    {
                        case ViewOrientationOptions.Front:
                            orientation = AssemblyDetailViewOrientation.ElevationOrientedFront;
                            break;
                        case ViewOrientationOptions.Back:
                            orientation = AssemblyDetailViewOrientation.ElevationOrientedBack;
                            break;
                        case ViewOrientationOptions.Right:
                            orientation = AssemblyDetailViewOrientation.ElevationOrientedRight;
                            break;
                        case ViewOrientationOptions.Left:
                            orientation = AssemblyDetailViewOrientation.ElevationOrientedLeft;
                            break;
                        case ViewOrientationOptions.BestFit:
                            orientation = getAssemblyOrientation(true);
                            break;
                        case ViewOrientationOptions.PerpendicularElevation:
                            orientation = getAssemblyOrientation(false);
                            break;
                        default:
                            orientation = AssemblyDetailViewOrientation.ElevationOrientedLeft;
                            break;
                    }
                }
                catch (Exception orientationEx)
                {
                    // A failure in the direction lookup is rewrapped with the orientation name.
                    // The dedicated catch below puts that message, rather than the generic one,
                    // into ErrorMessages.
                    throw new ViewSheetOrientationException(
                        string.Format("View orientation \"{0}\" can not be created.", setting.Orientation), orientationEx);
                }
                ViewSection view = AssemblyViewUtils.CreateDetailSection(doc,
                     SpoolAssembly.Assembly.Id, orientation);
                // A template carried over onto the new section is cleared so the settings below
                // act on the view directly.
                if (view.ViewTemplateId != ElementId.InvalidElementId)
                {
                    view.ViewTemplateId = ElementId.InvalidElementId;
                }
                view.Name = SpoolHelpers_Revit.GetViewName(SpoolAssembly.Assembly, setting.TitleSuffix);

                ViewUtils.RotateSectionToAssemblyLength(view, SpoolAssembly, setting.Orientation);

                // This category is hidden only for orientations outside the four listed.
                if (setting.Orientation != ViewOrientationOptions.HorizontalOnSheet && setting.Orientation != ViewOrientationOptions.VerticalOnSheet
                    && setting.Orientation != ViewOrientationOptions.BestFit && setting.Orientation != ViewOrientationOptions.PerpendicularElevation)
                {
                    view.SetCategoryHidden(new ElementId((BuiltInCategory)(-2000537)), true);
                }

                // Searches every View, not only templates, and takes the first case-insensitive
                // name match. A miss becomes InvalidElementId, so viewTemplate ends up null.
                ElementId templateId = new FilteredElementCollector(doc)
                    .OfClass(typeof(View))
                    .Cast<View>().ToList()
                    .FirstOrDefault(p => (p.Name.Equals(setting.ViewTemplateName, StringComparison.InvariantCultureIgnoreCase)))?.Id;
                if (templateId == null)
                {
                    templateId = ElementId.InvalidElementId;
                }
                View viewTemplate = doc.GetElement(templateId) as View;
                // With ApplyViewTemplate set, parameters are copied once and the view stays
                // independent. Otherwise the template is linked by id and keeps controlling the
                // view.
                if (viewTemplate != null && setting.ApplyViewTemplate)
                {
                    //Apply template
                    view.ApplyViewTemplateParameters(viewTemplate);
                }
                else if (viewTemplate != null && !setting.ApplyViewTemplate)
                {
                    view.ViewTemplateId = viewTemplate.Id;
                }

                #region Default Settings - No Template
                // Runs when there is no template or the template was copied. Views that link a
                // template keep whatever the template sets. The scale of 1 is later replaced by
                // SetViewScalesByGridSize.
                if ((viewTemplate == null) || (viewTemplate != null && setting.ApplyViewTemplate))
                {
                    view.Scale = 1;//Fit to view.
                    view.DetailLevel = ViewDetailLevel.Fine;
                    doc.Regenerate();
                    List<BuiltInCategory> categoriesHidden = new List<BuiltInCategory>();
                    // The first pass hides only categories that can be hidden and have at least
                    // one instance in the view. It regenerates afterwards so the outline read next
                    // reflects those changes.
                    foreach (BuiltInCategory category in builtInCategories)
                    {
                        var elementCategory = new ElementId(category);
                        if (view.CanCategoryBeHidden(elementCategory)
                            && new FilteredElementCollector(doc, view.Id).OfCategory
                                (category).WhereElementIsNotElementType().ToElements
                                    ().Any())
                        {
                            view.SetCategoryHidden(elementCategory, true);
                            categoriesHidden.Add(category);
                        }
                    }
                    doc.Regenerate();
                    BoundingBoxUV boundingBox = view.Outline;
                    // The second pass hides every hideable listed category, whether or not it has
                    // instances, so categories absent now are hidden too.
                    foreach (BuiltInCategory category in builtInCategories)
                    {
                        var elementCategory = new ElementId(category);
                        if (view.CanCategoryBeHidden(elementCategory))
                        {
                            view.SetCategoryHidden(elementCategory, true);
                        }
                    }
                    // Skips null, invalid or InvalidWorksetId entries; every other workset is
                    // forced visible in this view.
                    foreach (Workset workset in worksets)
                    {
                        if (workset != null && workset.IsValidObject && workset.Id != WorksetId.InvalidWorksetId)
                        {
                            view.SetWorksetVisibility(workset.Id, WorksetVisibility.Visible);
                        }
                    }
                    var valteZoSettingNames = new List<string> { "FabPro_IsoDimension" };
                    if (valteZoSettingNames != null && valteZoSettingNames.Count > 0)
                    {
                        List<Category> crossCategories = new List<Category>();
                        // Scans the subcategories of every document category and hides those whose
                        // names are in the list, whatever their parent category.
                        foreach (Category cat in doc.Settings.Categories)
                        {
                            foreach (Category subCat in cat.SubCategories)
                            {
                                if (valteZoSettingNames.Contains(subCat.Name))
                                {
                                    crossCategories.Add(subCat);
                                }
                            }
                        }
                        foreach (Category cat in crossCategories)
                        {
                            view.SetCategoryHidden(cat.Id, true);
                        }
                    }
                }
                #endregion
                SheetElementDefinition sheetElementDefinition = new SheetElementDefinition(
                    Sheet, SheetGrid, setting.Placement, view, null);
                // A custom placement with all four bounds is converted to cell indices by ceiling
                // division. For example, MinX 0.25 and MaxX 0.55 with a column width of 0.1 give
                // ceil(2.5) - 1 = 2 and ceil(5.5) - 2 = 4. That is columns 2 to 4, which the
                // inclusive count in setViewScaleByGridSize turns into a width of 0.3.
                if (setting.Placement == SheetPositionType.Custom)
                {
                    if (setting.MinX.HasValue && setting.MaxX.HasValue && setting.MinY.HasValue && setting.MaxY.HasValue)
                    {
                        int column1 = Convert.ToInt32(Math.Ceiling(setting.MinX.Value / SheetGrid.ColumnWidth)) - 1;
                        int column2 = Convert.ToInt32(Math.Ceiling(setting.MaxX.Value / SheetGrid.ColumnWidth)) - 2;
                        int row1 = Convert.ToInt32(Math.Ceiling(setting.MinY.Value / SheetGrid.RowHeight)) - 1;
                        int row2 = Convert.ToInt32(Math.Ceiling(setting.MaxY.Value / SheetGrid.RowHeight)) - 2;
                        SheetGrid.AssignContents(sheetElementDefinition, column1, column2, row1, row2);
                    }
                    else
                    {
                        // Without complete bounds, cell counts come from ceiling division of fixed
                        // lengths by the cell size. For example, 0.24999999990000002 / 0.1
                        // ceilings to 3. IsCalculatedSize marks the size as derived rather than
                        // user-given.
                        int columnCount = Convert.ToInt32(Math.Ceiling(0.24999999990000002 / SheetGrid.RowHeight));
                        int rowCount = Convert.ToInt32(Math.Ceiling(0.41666666650000006 / SheetGrid.ColumnWidth));
                        SheetGrid.AssignContents(sheetElementDefinition, columnCount, rowCount);
                        sheetElementDefinition.IsCalculatedSize = true;
                    }
                }
                else
                {
                    // Every non-custom placement reserves the same computed cell counts.
                    int columnCount = Convert.ToInt32(Math.Ceiling(0.24999999990000002 / SheetGrid.RowHeight));
                    int rowCount = Convert.ToInt32(Math.Ceiling(0.41666666650000006 / SheetGrid.ColumnWidth));
                    SheetGrid.AssignContents(sheetElementDefinition, columnCount, rowCount);
                    sheetElementDefinition.IsCalculatedSize = true;
                }
                // The sketchable view is anchored at the assembly's center.
                viewModel = new ValteZoViewElevation(
                    new SketchableView_Revit(view, SpoolAssembly.Center), sheetElementDefinition, setting);
                
            }
            catch (ViewSheetOrientationException orientEx)
            {
                Log.Instance.Error(orientEx);
                ErrorMessages.Add(orientEx.Message);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                ErrorMessages.Add("Unable to create Elevation View");
            }
            return viewModel;

        }

        /// <summary>
        /// Compares the absolute X and Y parts of the assembly's primary direction and ignores Z.
        /// For (0.8, 0.6, 0), X dominates, so a perpendicular elevation gets Front and best fit
        /// gets Left. When the two are equal, the else branch applies: Left for perpendicular,
        /// Front for best fit.
        /// </summary>
        private AssemblyDetailViewOrientation getAssemblyOrientation(bool isBestFit)
        {
            XYZ primaryDir = ViewUtils.GetPrimaryDirection(SpoolAssembly);
            double planarX = Math.Abs(primaryDir.X);
            double planarY = Math.Abs(primaryDir.Y);

            if (!isBestFit)
            {
                if (planarX > planarY)
                {
                    return AssemblyDetailViewOrientation.ElevationOrientedFront;
                }
                else
                {
                    return AssemblyDetailViewOrientation.ElevationOrientedLeft;
                }
            }
            else
            {
                if (planarX > planarY)
                {
                    return AssemblyDetailViewOrientation.ElevationOrientedLeft;
                }
                else
                {
                    return AssemblyDetailViewOrientation.ElevationOrientedFront;
                }
            }

        } 
    }
}
